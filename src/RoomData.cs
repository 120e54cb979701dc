/*
 * Holds one generated or loaded problem: its text, its time, its operator code and its answer
 * choices. AddAnswer appends choices to an unserialized list and records which index is correct.
 * GetAnswer and SetCorrect treat out-of-range indexes gracefully.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoomData
{
    public string id;
    public string text;
    public int correct;
    public string name;
    public string class_id;
    public string creator_id;
    public string is_public;
    public string _time;

    /// <summary>
    /// Both constructors start this list empty.
    /// </summary>
    [NonSerialized]
    public List<Answer> solutions;

    public string problem_ops;

    public RoomData()
    {
        solutions = new List<Answer>();
    }

    public RoomData(string id, string name, string problem, string time, string problem_ops)
    {
        this.id = id;
        this.name = name;
        this.solutions = new List<Answer>();
        this.text = problem;
        this._time = time;
        this.correct = 0;
        this.problem_ops = problem_ops;
        this.creator_id = string.Empty;
        this.class_id = string.Empty;
    }

    /// <summary>
    /// The diff argument is unused. A stored "0" is rewritten to "15" before parsing, so a zero
    /// time returns 15.
    /// </summary>
    public int GetTime(Difficulty diff)
    {
        if (this._time == "0")
            this._time = "15";
        int time = int.Parse(_time);
        return time;
    }

    /// <summary>
    /// correct becomes the list index of a correct answer. If answers arrive wrong, right, wrong,
    /// it ends at 1. If several are correct, the last one added wins.
    /// </summary>
    public void AddAnswer(Answer a)
    {
        solutions.Add(a);
        if (a.IsCorrect())
            correct = solutions.IndexOf(a);
    }

    public Answer GetAnswer(int id)
    {
        // An index out of range returns an empty placeholder.
        if (id >= 0 && id < solutions.Count)
            return solutions[id];
        else
            return new Answer(string.Empty, string.Empty, string.Empty, false);
    }

    /// <summary>
    /// An out-of-range id leaves correct unchanged.
    /// </summary>
    public void SetCorrect(int id)
    {
        if (id >= 0 && id < solutions.Count)
            correct = id;
    }

    /// <summary>
    /// A non-null string is parsed as the enum's integer value, so "2" gives MULTI.
    /// </summary>
    public Operators GetOps()
    {
        if (problem_ops == null){
            return Operators.NUMBER_OF_OPERATORS;
        }

        return (Operators)int.Parse(problem_ops);
    }
}
