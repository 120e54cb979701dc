/*
 * String-to-string map kept as two parallel lists, because Unity's serializer cannot store a
 * Dictionary. Index i in Keys pairs with index i in Values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Random = UnityEngine.Random;

[System.Serializable]
public class MyDictionary
{
    [SerializeField]
    public List<string> Keys;
    [SerializeField]
    public List<string> Values;

    public MyDictionary()
    {
        Keys = new List<string>();
        Values = new List<string>();
    }

    public int Count
    {
        get
        {
            return Keys.Count;
        }
    }

    /// <summary>
    /// Gets or sets the value stored under the specified key.
    /// </summary>
    /// <param name="key">Key.</param>
    public string this[string key]
    {
        get
        {
            // A lookup finds the first matching key, and a missing key yields null.
            if (Keys.Contains(key))
            {
                return Values[Keys.IndexOf(key)];
            }
            return null;
        }

        set {
            if (value.GetType() == typeof(string))
            {
                if (Keys.Contains(key))
                {
                    Values[Keys.IndexOf(key)] = value;
                }
                else
                {
                    Add(key, value);
                }
            }
        }
    }

    /// <summary>
    /// Appends without checking for duplicates, so the indexer only ever sees the first pair for a
    /// repeated key.
    /// </summary>
    public void Add(string key, string value)
    {
        Keys.Add(key);
        Values.Add(value);
    }

    public void Clear() {
        Keys.Clear();
        Values.Clear();
    }
}
