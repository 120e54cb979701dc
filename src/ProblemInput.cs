using System;
using UnityEngine;

[Serializable]
public class ProblemInput
{
    public string id;        // student id
    public string name;      // lesson name
    public int diff;        // difficulty (internal)
    public Operators[] ops; // operators (from enum in GameController)
    /// <summary>
    /// Only the first n_ops entries of ops are drawn from.
    /// </summary>
    public int n_ops;        // number of operators in ops

    public ProblemInput(string id, string name, int diff, Operators[] ops, int n_ops)
    {
        this.id = id;
        this.name = name;
        this.diff = diff;
        this.ops = ops;
        this.n_ops = n_ops;
    }
}
