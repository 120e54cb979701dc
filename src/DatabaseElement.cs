/*
 * Serializable base record with the id and name shared by Classes, Lesson and User.
 */
using System;

[Serializable]
public class DatabaseElement
{
    public string id;
    public string name;
}
