// Stand-in for Unity's PlayerPrefs and Application (UnityEngine): a key-value store kept in a JSON file (folder from PIZZA_PREFS_DIR), and the application's settings, OpenURL and Quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        /// <summary>The file: $PIZZA_PREFS_DIR/playerprefs.json, or LocalApplicationData/PizzaGame/playerprefs.json.</summary>
        internal static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PIZZA_PREFS_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PizzaGame");
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        // File format: {"ints": {key: n}, "floats": {key: x}, "strings": {key: "s"}}
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string file = FilePath;
                if (!File.Exists(file)) return values;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    JsonElement section;
                    if (doc.RootElement.TryGetProperty("ints", out section))
                        foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetInt32();
                    if (doc.RootElement.TryGetProperty("floats", out section))
                        foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetSingle();
                    if (doc.RootElement.TryGetProperty("strings", out section))
                        foreach (JsonProperty p in section.EnumerateObject()) values[p.Name] = p.Value.GetString();
                }
                return values;
            }
        }

        public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static float GetFloat(string key) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
        public static string GetString(string key) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            string file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream fs = File.Create(file))
            using (Utf8JsonWriter w = new Utf8JsonWriter(fs, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                w.WriteStartObject("ints");
                foreach (KeyValuePair<string, object> kv in Values) if (kv.Value is int) w.WriteNumber(kv.Key, (int)kv.Value);
                w.WriteEndObject();
                w.WriteStartObject("floats");
                foreach (KeyValuePair<string, object> kv in Values) if (kv.Value is float) w.WriteNumber(kv.Key, (float)kv.Value);
                w.WriteEndObject();
                w.WriteStartObject("strings");
                foreach (KeyValuePair<string, object> kv in Values) if (kv.Value is string) w.WriteString(kv.Key, (string)kv.Value);
                w.WriteEndObject();
                w.WriteEndObject();
            }
        }

        // A new launch: forget the in-memory copy without saving; the next access reads the file again.
        internal static void DropCache() { values = null; }
    }

    public static class Application
    {
        /// <summary>Settable by the host (default English); FrameLoop.Reset puts it back to the default.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>Settable by the host (default ReachableViaLocalAreaNetwork); FrameLoop.Reset puts it back to the default.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Host side (not Unity API): every URL passed to OpenURL, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>OnApplicationQuit to live behaviours, PlayerPrefs written, the frame loop ends (FrameLoop.QuitRequested).</summary>
        public static void Quit()
        {
            if (FrameLoop.QuitRequested) return;
            Engine.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            FrameLoop.QuitRequested = true;
        }

        internal static void ResetHostSettings()
        {
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
            OpenedURLs.Clear();
        }
    }
}
