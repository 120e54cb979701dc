/*
 * Keeps a first-in, first-out queue of pending reports. Each item is stored as JSON under its own
 * GUID key through FileHandler, and only the keys stay in memory. Push and Pop both rewrite the
 * whole key list under memory_key after they change the queue. Peek reads the oldest item without
 * removing it, so a sender can retry that item and call Pop only once it has gone through.
 */
using UnityEngine;
using System.Collections;
using System;

public class DataSenderFIFO {
    Queue keys;

    public DataSenderFIFO()
    {
        keys = new Queue();
    }

    string memory_key {
        get {
            return "memory_key";
        }
    }

    public void Push(ProblemSolutionData data) {
        string json = JsonUtility.ToJson(data);
        Debug.Log("Queued data for " + data.url);
        string key = Guid.NewGuid().ToString();
        keys.Enqueue(key);
        FileHandler.SetString(key, json);
        Array arr = Array.CreateInstance(typeof(string), keys.Count);
        keys.CopyTo(arr, 0);
        JSONHandler.CompressKeys(memory_key, arr);
    }

    public bool IsNotEmpty() {
        return !(keys.Count == 0);
    }

    /// <summary>
    /// Queue.Peek throws InvalidOperationException when the queue is empty, so check IsNotEmpty
    /// first.
    /// </summary>
    public ProblemSolutionData Peek() {
        string key = (string)keys.Peek();
        string json = FileHandler.GetString(key);
        return (ProblemSolutionData)JsonUtility.FromJson(json, typeof(ProblemSolutionData));
    }

    public ProblemSolutionData Pop()
    {
        string key = (string)keys.Dequeue();
        Array arr = Array.CreateInstance(typeof(string), keys.Count);
        keys.CopyTo(arr, 0);
        JSONHandler.CompressKeys(memory_key, arr);
        string json = FileHandler.GetString(key);
        FileHandler.DeleteKey(key);
        return (ProblemSolutionData)JsonUtility.FromJson(json, typeof(ProblemSolutionData));
    }
}
