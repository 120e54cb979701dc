// The start: stand-in for the engine's player. It registers the scene builders, loads MainMenu and
// runs frames in real time while it takes typed commands from standard input, one a frame.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    public static void Main(string[] args)
    {
        // Unity's player takes -screen-width and -screen-height rather than --screen WxH.
        int screen = Array.IndexOf(args, "--screen");
        if (screen >= 0)
        {
            string[] size = args[screen + 1].Split('x');
            Screen.SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
        }
        Scenes.Register();
        bool running = true;
        Application.quitting += () => running = false;
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        SceneManager.LoadScene("MainMenu");
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (running)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (now >= waitUntil && commands.TryTake(out string command))
            {
                waitUntil = now + Run(command);
                running = running && !command.Trim().Equals("quit"); // Application.Quit may have ended it
            }
            else if (now >= waitUntil && commands.IsCompleted)
            {
                running = false;
            }
            // Frame time is capped at 0.1 s here, while Unity's default Time.maximumDeltaTime is a
            // third of a second.
            Engine.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(15);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Runs one command; returns the seconds to wait before the next.
    /// </summary>
    public static double Run(string command)
    {
        string[] words = command.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "show":
                Console.Write(Show());
                break;
            case "click":
                Console.WriteLine(Click(rest));
                break;
            case "type":
                string[] field = rest.Split(' ', 2);
                InputField input = Active<InputField>().FirstOrDefault(i => i.name == field[0]);
                if (input == null)
                {
                    Console.WriteLine("No input field " + field[0]);
                }
                else
                {
                    input.text = field.Length > 1 ? field[1] : "";
                }
                break;
            case "key":
                // Unity's Input has no PressKey or Tap, because it only reads input.
                UnityEngine.Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest + "Arrow", true));
                break;
            case "tap":
                string[] point = rest.Split(' ');
                UnityEngine.Input.Tap(float.Parse(point[0], CultureInfo.InvariantCulture), float.Parse(point[1], CultureInfo.InvariantCulture));
                break;
            case "wait":
                return double.Parse(rest, CultureInfo.InvariantCulture);
            case "quit":
            case "":
                break;
            default:
                Console.WriteLine("Commands: show, click NAME, type NAME TEXT, key up|down|left|right, tap X Y, wait SECONDS, quit");
                break;
        }
        return 0;
    }

    static System.Collections.Generic.IEnumerable<T> Active<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>();
    }

    /// <summary>
    /// Invokes the active button named name, or else the one whose label reads name; of several,
    /// the newest, shown on top.
    /// </summary>
    public static string Click(string name)
    {
        Button[] buttons = Active<Button>().ToArray();
        Button button = buttons.LastOrDefault(b => b.name == name)
            ?? buttons.LastOrDefault(b => b.GetComponentsInChildren<MyText>().Any(t => t.text == name));
        if (button == null)
        {
            return "No active button " + name;
        }
        if (!button.interactable)
        {
            return name + " is off";
        }
        button.onClick.Invoke();
        return "Clicked " + name;
    }

    /// <summary>
    /// The active objects as an indented tree, without the glyph objects of the texts.
    /// </summary>
    public static string Show()
    {
        var text = new StringBuilder();
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null))
        {
            Show(root, 0, text);
        }
        return text.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder text)
    {
        text.Append(' ', depth * 2).Append(t.name);
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha < 1f)
        {
            text.Append(" (alpha ").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture)).Append(')');
        }
        MyText label = t.GetComponent<MyText>();
        Button button = t.GetComponent<Button>();
        InputField input = t.GetComponent<InputField>();
        if (label != null)
        {
            text.Append(" \"").Append(label.text).Append('"');
        }
        if (button != null)
        {
            text.Append(button.interactable ? " [button]" : " [button, off]");
        }
        if (input != null)
        {
            text.Append(" [input \"").Append(input.text).Append("\"]");
        }
        text.AppendLine();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf && !(label != null && child.name.StartsWith("Letter ")))
            {
                Show(child, depth + 1, text);
            }
        }
    }
}
