// Stand-in for the engine's services: log, time, input, screen, application, saved preferences,
// resources and JSON. Devices and outside services only print what they would do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("ERROR: " + message);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// This stub fixes fixedDeltaTime at 0.02 and gives it no setter; Unity also starts it at
        /// 0.02 but lets scripts set it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    /// <summary>
    /// Input for one frame, fed by the host: a key down, or the mouse button down at a point and up
    /// the frame after.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();
        static bool down, nextDown, up, nextUp;

        public static Vector3 mousePosition { get; private set; }

        public static void PressKey(KeyCode key)
        {
            nextKeys.Add(key);
        }

        public static void Tap(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
            nextDown = true;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 can ever read as down in this stub, while Unity also reports buttons 1
            // and 2.
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        internal static void BeginFrame()
        {
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
            down = nextDown;
            up = nextUp;
            nextUp = nextDown;
            nextDown = false;
        }

        internal static void EndFrame()
        {
            keys.Clear();
            down = up = false;
        }

        internal static void Clear()
        {
            EndFrame();
            nextKeys.Clear();
            nextDown = nextUp = false;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// This stub ignores the fullscreen argument, while Unity also applies it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static bool isPlaying
        {
            // Always true in this stub, while Unity gives false in the Editor outside Play mode.
            get { return true; }
        }

        public static void OpenURL(string url)
        {
            // This stub only prints the address, where Unity opens it in the browser.
            Console.WriteLine("Opening " + url);
        }

        /// <summary>
        /// The program keeps running after this stub's Quit, while a Unity player shuts down (the
        /// Editor ignores Quit).
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // This stub only prints a line, where Unity makes a handheld device vibrate.
            Console.WriteLine("The device vibrates");
        }
    }

    /// <summary>
    /// Int, float and string values kept in one JSON file: playerprefs.json in the working folder,
    /// or the file the PLAYERPREFS environment variable names.
    /// </summary>
    public static class PlayerPrefs
    {
        static JObject values;

        static string path
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.json"; }
        }

        static JObject Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key) { return HasKey(key) ? Values[key].Value<int>() : 0; }
        public static float GetFloat(string key) { return HasKey(key) ? Values[key].Value<float>() : 0f; }
        public static string GetString(string key) { return HasKey(key) ? Values[key].Value<string>() : ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.RemoveAll(); }

        public static void Save()
        {
            File.WriteAllText(path, Values.ToString());
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }

        public static Sprite Create(string name, float width, float height)
        {
            return new Sprite { name = name, rect = new Rect(0f, 0f, width, height) };
        }
    }

    /// <summary>
    /// Text and images from the Resources folder beside the program, loaded once and then kept.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object[]> loaded = new Dictionary<string, Object[]>();

        static string folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return LoadAll(path).FirstOrDefault();
        }

        /// <summary>
        /// A PNG gives its texture, then its sprites: the strip cut left to right into squares as
        /// tall as the image.
        /// </summary>
        public static Object[] LoadAll(string path)
        {
            if (!loaded.TryGetValue(path, out Object[] found))
            {
                string text = Path.Combine(folder, path + ".txt"), image = Path.Combine(folder, path + ".png");
                if (File.Exists(text))
                {
                    found = new Object[] { new TextAsset { name = path, text = File.ReadAllText(text) } };
                }
                else if (File.Exists(image))
                {
                    byte[] png = File.ReadAllBytes(image);
                    var texture = new Texture2D { name = path, width = BigEndian(png, 16), height = BigEndian(png, 20) };
                    var all = new List<Object> { texture };
                    for (int x = 0; x + texture.height <= texture.width; x += texture.height)
                    {
                        all.Add(new Sprite { name = path + "_" + (all.Count - 1), rect = new Rect(x, 0f, texture.height, texture.height) });
                    }
                    found = all.ToArray();
                }
                else
                {
                    found = new Object[0];
                }
                loaded[path] = found;
            }
            return found;
        }

        static int BigEndian(byte[] data, int at)
        {
            return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
        }
    }

    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
        }
    }

    /// <summary>
    /// This stub is empty, unlike Unity's Random, which has Range and value.
    /// </summary>
    public static class Random
    {
    }

    /// <summary>
    /// JSON through Newtonsoft.Json the way the engine's serializer sees a class: public fields and
    /// [SerializeField] fields, no properties, [NonSerialized] left out, enums as numbers.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))));
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }
        }
    }
}
