// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Screen, PlayerPrefs (kept in
// a JSON file), Input (the host's pointer only), Resources and AssetBundle (text assets from files,
// GameObjects from layouts, blank placeholders for art), and the asset types the game names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>Frames run at a fixed step, so real time is the sum of the unscaled steps.</summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception e) => Console.WriteLine("[Exception] " + e);
        /// <summary>
        /// Does nothing, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0) { }
    }

    public static class Application
    {
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>Set GAME_DATA_DIR to keep saved data elsewhere (tests use their own folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(dataPath, "PersistentData");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static bool isPlaying => true;
        public static void Quit()
        {
            Debug.Log("[Application] Quit");
            Engine.quitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, settable fields here, whereas in Unity they are read-only and report
        /// the actual window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    /// <summary>Key-value settings in persistentDataPath/PlayerPrefs.json, read on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Store
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return store;
            }
        }

        static void Set(string key, object value)
        {
            Store[key] = JsonSerializer.SerializeToElement(value);
            // Every set writes the file at once, whereas Unity keeps changes in memory until Save
            // is called or the application quits.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0)
            => Store.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0)
            => Store.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "")
            => Store.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void Save() { if (store != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(store)); }
    }

    public enum KeyCode { None, Return, Escape, Space, Mouse0, Mouse1 }

    /// <summary>There is no keyboard: the mouse is the host's pointer (its down and up commands).</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static bool mouseHeld;
        static int pressFrame = -1;

        internal static void SetPointer(bool held, Vector2 position)
        {
            mousePosition = position;
            if (held != mouseHeld)
            {
                if (held) pressFrame = Time.frameCount + 1;
            }
            mouseHeld = held;
        }

        /// <summary>
        /// Only button 0 exists, fed by the host pointer, whereas Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && pressFrame == Time.frameCount;
        /// <summary>
        /// These always give false or zero, so no key or axis is ever reported, whereas Unity reads
        /// the keyboard and the axis settings.
        /// </summary>
        public static bool GetKey(KeyCode key) => false;
        public static float GetAxis(string name) => 0;
        public static float GetAxisRaw(string name) => 0;
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        public static bool GetButtonUp(string name) => false;
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Vector2 pivot;
    }
    public class Material : Object { }
    public class AudioClip : Object { public float length; }

    /// <summary>Loads what lies in the Resources folder beside the program: NAME.layout gives a
    /// GameObject template, NAME.json/.txt/.lua/.bytes a TextAsset, anything else asked for is a blank
    /// placeholder carrying the name.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(Application.dataPath, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object hit) && hit != null) return hit;
            Object result = AssetFiles.Load(Root, path, type);
            if (result != null) cache[key] = result;
            return result;
        }

        /// <summary>Every asset of the type in a folder of Resources.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)))
                .Distinct().Select(p => Load(p, type)).Where(o => o != null).ToArray();
        }

        public static void UnloadAsset(Object asset)
        {
            foreach (var k in cache.Where(p => ReferenceEquals(p.Value, asset)).Select(p => p.Key).ToList()) cache.Remove(k);
        }
    }

    internal static class AssetFiles
    {
        internal static readonly string[] TextExtensions = { ".json", ".txt", ".lua", ".bytes", ".xml", ".csv" };

        internal static Object Load(string root, string path, Type type)
        {
            string layout = Path.Combine(root, path + ".layout");
            if (typeof(GameObject).IsAssignableFrom(type) || (type == typeof(Object) && File.Exists(layout)))
            {
                return File.Exists(layout) ? Layout.BuildTemplate(path, File.ReadAllText(layout)) : null;
            }
            if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (string ext in TextExtensions)
                {
                    string file = Path.Combine(root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return File.Exists(layout) ? Layout.BuildTemplate(path, File.ReadAllText(layout)).GetComponent(type) : null;
            }
            // Other types go to Engine.Placeholder without any check that a file exists at the
            // path, whereas Unity returns null when nothing lies there.
            return Engine.Placeholder(type, Path.GetFileName(path));
        }
    }

    /// <summary>A bundle file is plain text: "@ NAME" starts an asset, the lines under it are its layout
    /// (a GameObject) or its text (a TextAsset); an asset with no lines is art, a blank placeholder.
    /// The manifest bundle's "AssetBundleManifest" asset lists "bundle: dependency ..." lines.</summary>
    public class AssetBundle : Object
    {
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, string> assets = new Dictionary<string, string>();
        readonly Dictionary<string, Object> built = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            string bundleName = Path.GetFileName(path);
            if (loaded.Any(b => b.name == bundleName))
            {
                Debug.LogError($"The AssetBundle '{bundleName}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { name = bundleName };
            string current = null;
            var text = new StringBuilder();
            foreach (string line in File.ReadAllLines(path).Append("@"))
            {
                if (line.StartsWith("@"))
                {
                    if (current != null) bundle.assets[current] = text.ToString();
                    current = line.Substring(1).Trim();
                    text.Clear();
                }
                else if (current != null) text.AppendLine(line);
            }
            loaded.Add(bundle);
            return bundle;
        }

        public bool Contains(string name) => assets.ContainsKey(name);

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            if (!assets.TryGetValue(name, out string body)) return null;
            if (built.TryGetValue(type.Name + ":" + name, out Object hit)) return hit;
            Object result;
            if (type == typeof(AssetBundleManifest)) result = new AssetBundleManifest(body) { name = name };
            else if (typeof(TextAsset).IsAssignableFrom(type)) result = new TextAsset(body) { name = name };
            else if (typeof(GameObject).IsAssignableFrom(type)) result = Layout.BuildTemplate(name, body);
            else if (typeof(Component).IsAssignableFrom(type)) result = Layout.BuildTemplate(name, body).GetComponent(type);
            else result = Engine.Placeholder(type, name);
            return built[type.Name + ":" + name] = result;
        }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

        public AssetBundleManifest() { }
        internal AssetBundleManifest(string body)
        {
            foreach (string line in body.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                string[] parts = line.Split(':');
                dependencies[parts[0].Trim()] = parts.Length > 1
                    ? parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }
        }

        /// <summary>
        /// Only the bundles listed on that bundle's own line are returned, whereas Unity's
        /// GetAllDependencies also includes the dependencies of those dependencies.
        /// </summary>
        public string[] GetAllDependencies(string bundle) => dependencies.TryGetValue(bundle, out var d) ? d : new string[0];
    }
}
