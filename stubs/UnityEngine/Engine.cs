// Stand-in for the Unity engine (not Unity itself): its static services, working on this machine's
// files, console and clock as the host drives them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get; internal set; }

        /// <summary>
        /// Prints the address, as the device would open it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get { return Environment.MachineName; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public int fingerId;
    }

    /// <summary>
    /// The host's click is the mouse; there is no touch screen.
    /// </summary>
    public static class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && Host.MouseDown;
        }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }
    }

    /// <summary>
    /// Loads from the build's copy of Assets/Resources: .json and .txt files as TextAssets, .png
    /// files as Sprites named after their file, a folder as its files.
    /// </summary>
    public static class Resources
    {
        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static Object Load(string path)
        {
            string full = Path.Combine(Root, path);
            string folder = Path.GetDirectoryName(full);
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            return file == null ? null : LoadFile(file);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder))
            {
                return new[] { Load(path) }.OfType<T>().ToArray();
            }
            return Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal).Select(LoadFile).OfType<T>().ToArray();
        }

        private static Object LoadFile(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".json":
                case ".txt":
                    return new TextAsset() { name = name, text = File.ReadAllText(file) };
                case ".png":
                    return new Sprite() { name = name };
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json under persistentDataPath, so that it outlives a restart; the file is
    /// read once per data folder and written on each change.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs;
        // Host.Reset clears it, so that a new start reads the file again.
        internal static string readFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, string> Read()
        {
            if (readFrom != FilePath)
            {
                readFrom = FilePath;
                prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
            }
            return prefs;
        }

        private static void Write(Dictionary<string, string> changed)
        {
            readFrom = FilePath;
            prefs = changed;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(changed));
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> changed = Read();
            changed[key] = value;
            Write(changed);
        }

        public static string GetString(string key)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : string.Empty;
        }

        public static bool HasKey(string key)
        {
            return Read().ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Write(new Dictionary<string, string>());
        }
    }

    /// <summary>
    /// Unity's rules on System.Text.Json: public fields only, never properties; a type without a
    /// parameterless constructor is made without running one; missing keys keep their defaults and
    /// unknown keys are ignored. Text is written as it is, not as \u escapes.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions()
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver() { Modifiers = { FieldsOnly } }
        };

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            foreach (JsonPropertyInfo property in info.Properties.Where(item => item.AttributeProvider is PropertyInfo).ToList())
            {
                info.Properties.Remove(property);
            }
            if (info.Type.GetConstructor(Type.EmptyTypes) == null)
            {
                info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
            }
        }

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), Options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, Options);
        }
    }
}
