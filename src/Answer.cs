/*
 * Holds one answer choice for an exercise as a Unity-serializable record, and IsCorrect just
 * returns the correct flag given to the constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class Answer 
{
    public string id;
    public string ex_id;
    public string text;
    public bool correct;

    public Answer(string id, string ex_id, string text, bool correct)
    {
        this.id = id;
        this.ex_id = ex_id;
        this.text = text;
        this.correct = correct;
    }

    public bool IsCorrect()
    {
        return correct;
    }
}
