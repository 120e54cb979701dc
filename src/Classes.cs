/*
 * Serializable class record that adds creator_id and email strings to the id and name from
 * DatabaseElement.
 */
using System;
using UnityEngine;

[Serializable]
public class Classes : DatabaseElement
{
    public string creator_id;
    public string email;
}
