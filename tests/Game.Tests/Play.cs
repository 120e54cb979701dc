using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game the way the player does: scenes from the player's builders, frames of a fixed
/// delta, typed commands. Each test starts fresh.
/// </summary>
public abstract class Play
{
    public const float Step = 0.02f;

    static Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json"));
        Scenes.Register();
    }

    protected Play()
    {
        // A closed local port unless a test points the game at the server stand-in.
        Environment.SetEnvironmentVariable("DOMAIN_URL", "http://127.0.0.1:9/");
        Screen.SetResolution(1920, 1080, true);
        PlayerPrefs.DeleteAll();
        Restart();
    }

    /// <summary>
    /// A new start of the program: every object goes, with the scripts' static state; the saved
    /// preferences stay.
    /// </summary>
    public static void Restart()
    {
        Engine.Reset();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsGenericType).SelectMany(t => new[] { t, t.BaseType }).Where(t => t != null && !t.ContainsGenericParameters))
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (f.Name == "instance" || f.Name == "_instance" || f.Name == "applicationIsQuitting" || f.Name == "sessionEndSent")
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
        }
    }

    public static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame(Step);
    }

    public static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds; t += Step)
        {
            Engine.Frame(Step);
        }
    }

    /// <summary>
    /// Runs frames until the condition holds; fails after the given game time.
    /// </summary>
    public static void Until(Func<bool> condition, float seconds = 30f)
    {
        for (float t = 0f; !condition(); t += Step)
        {
            Assert.True(t < seconds, "timed out");
            Engine.Frame(Step);
        }
    }

    /// <summary>
    /// A player's command, then one frame.
    /// </summary>
    public static string Do(string command)
    {
        string said = command.StartsWith("click ") ? Player.Click(command.Substring(6)) : null;
        if (said == null)
        {
            Player.Run(command);
        }
        Engine.Frame(Step);
        return said;
    }

    public static bool Shown(string name)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Any(t => t.name == name);
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
