using UnityEngine;
using System;

/// <summary>
/// Serializable so DataSenderFIFO can store it as JSON. url is the endpoint the queued item is
/// posted to.
/// </summary>
[System.Serializable]
public class ProblemSolutionData
{
    public MyDictionary report_pars;
    public string url;

    public ProblemSolutionData()
    {
        report_pars = new MyDictionary();
    }

    /// <summary>
    /// Constructor to build the Data to save
    /// </summary>
    /// <param name="room">Problem room</param>
    /// <param name="correct">If the answer was correct</param>
    /// <param name="time">Time to answer</param>
    /// <param name="solvedStreak">streak</param>
    /// <param name="diff">Difficulty</param>
    /// <param name="mode">Gamemode</param>
    public ProblemSolutionData(RoomData room, bool correct, float time, int solvedStreak, Difficulty diff, GameModes mode)
    {
        report_pars = new MyDictionary();
    }

    /// <summary>
    /// Fields are posted in the order they were added; duplicates are not checked.
    /// </summary>
    public void Add(string key, string value) {
        report_pars.Add(key, value);
    }
}
