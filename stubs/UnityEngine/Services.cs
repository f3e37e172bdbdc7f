// Stand-in for Unity's engine: Time, Debug, PlayerPrefs, JsonUtility and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = time = 0f;
            timeScale = 1f;
        }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }

    // the console log: lines to the file that the host names; errors and exceptions also to standard error
    public static class Debug
    {
        static StreamWriter s_Writer;

        internal static void Open(string path)
        {
            lock (typeof(Debug))
            {
                s_Writer?.Dispose();
                s_Writer = new StreamWriter(path, false) { AutoFlush = true };
            }
        }

        static void Write(string line, bool error)
        {
            lock (typeof(Debug)) s_Writer?.WriteLine(line);
            if (error) Console.Error.WriteLine(line);
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null", false);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", true);
        public static void LogException(Exception exception) => Write(exception.ToString(), true);
    }

    // kept in one JSON file (a dictionary of strings) whose path the host sets
    public static class PlayerPrefs
    {
        static string s_Path;
        static Dictionary<string, string> s_Values = new Dictionary<string, string>();

        internal static void Open(string path)
        {
            s_Path = path;
            s_Values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static string GetString(string key) => s_Values.TryGetValue(key, out var v) ? v : "";
        public static void SetString(string key, string value) => s_Values[key] = value;
        public static void DeleteKey(string key) => s_Values.Remove(key);
        /// <summary>
        /// Values reach the file only through this call. Unity also writes PlayerPrefs to disk when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            if (s_Path != null) File.WriteAllText(s_Path, JsonConvert.SerializeObject(s_Values, Formatting.Indented));
        }
    }

    // Unity's rules: fields only (public or [SerializeField], not [NonSerialized]) of serializable types
    public static class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => new List<MemberInfo>(Cloner.SerializedFields(objectType));

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, s_Settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_Settings);
    }

    public static class Application
    {
        /// <summary>
        /// The folder is StreamingAssets under this program's base directory. Unity places it
        /// inside Application.dataPath.
        /// </summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }
}
