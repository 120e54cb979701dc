// Stand-in for the engine's scene files Intermission and Boss.
using UnityEngine;
using static Build;

public static partial class Scenes
{
    static void Intermission()
    {
    }

    static void Boss()
    {
    }
}
