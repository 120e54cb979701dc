/*
 * Serializable lesson record that adds a group_id string to the id and name from DatabaseElement.
 */
using System;
using UnityEngine;

[Serializable]
public class Lesson : DatabaseElement
{
    public string group_id;
}
