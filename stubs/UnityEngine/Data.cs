// Stand-in for Unity's Resources, TextAsset, JsonUtility and PlayerPrefs. Resources reads the
// Resources folder beside the program (.json and .txt as TextAsset, .wav as AudioClip) and the
// prefabs that a host registers. PlayerPrefs keeps one JSON file in the folder that the environment
// variable PERSISTENT_DATA_PATH names, else in the user's home.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>For a host: makes the object a prefab at the path. Register it before adding its
        /// components, so that none of them wakes.</summary>
        public static void Register(string path, GameObject prefab)
        {
            prefab.asset = true;
            prefabs[path] = prefab;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab) && systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".json", ".txt" })
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = name };
            if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && File.Exists(file + ".wav"))
                return AudioClip.FromWav(name, File.ReadAllBytes(file + ".wav"));
            return null;
        }
    }

    /// <summary>Public and [SerializeField] fields, by name.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            var json = new JsonObject();
            foreach (FieldInfo f in Object.SerializedFields(obj.GetType()))
                json[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(obj), f.FieldType);
            return json.ToJsonString();
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonObject node = JsonNode.Parse(json).AsObject();
            foreach (FieldInfo f in Object.SerializedFields(objectToOverwrite.GetType()))
                if (node.TryGetPropertyValue(f.Name, out JsonNode value))
                    f.SetValue(objectToOverwrite, value.Deserialize(f.FieldType));
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> data;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir)) dir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return Path.Combine(dir, "PlayerPrefs.json");
            }
        }

        static Dictionary<string, string> Data => data ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static string GetString(string key) => Data.TryGetValue(key, out string v) ? v : "";
        public static void SetString(string key, string value) => Data[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }
    }
}
