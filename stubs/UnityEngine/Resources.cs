// Stand-in for the Unity engine's asset loading and application services (Resources, TextAsset,
// PlayerPrefs, Application, SystemInfo, WWW, WWWForm), written for this game's scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string m_text = "";
        public TextAsset() { }
        public string text => m_text;
        public override string ToString() => m_text;
    }

    public static class Resources
    {
        static Dictionary<string, List<string>> s_index;   // lower-case path without extension -> files
        static string s_indexRoot;
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly string[] s_order = { ".prefab", ".mat", ".txt", ".wav", ".png" };

        internal static void ResetAll() { s_cache.Clear(); s_index = null; }

        static string Root => Engine.ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        static void BuildIndex()
        {
            var root = Root;
            if (s_index != null && s_indexRoot == root) return;
            s_indexRoot = root;
            s_index = new Dictionary<string, List<string>>();
            if (!Directory.Exists(root)) return;
            foreach (var f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                // Files ending in .meta are skipped, and only files on disk under the root are
                // found, unlike Unity, which loads assets built into the player.
                if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                var ext = Path.GetExtension(rel);
                var key = rel.Substring(0, rel.Length - ext.Length).ToLowerInvariant();
                if (!s_index.TryGetValue(key, out var l)) s_index[key] = l = new List<string>();
                l.Add(f);
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            BuildIndex();
            var key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            if (!s_index.TryGetValue(key, out var files)) return null;
            var sorted = new List<string>(files);
            sorted.Sort((a, b) => Rank(a).CompareTo(Rank(b)));
            foreach (var f in sorted)
            {
                var ck = f.ToLowerInvariant();
                if (!s_cache.TryGetValue(ck, out var o) || !Object.Alive(o))
                {
                    o = LoadFile(f);
                    if (o == null) continue;
                    s_cache[ck] = o;
                }
                if (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(o)) return o;
                if (o is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance))
                {
                    var c = g.GetComponent(systemTypeInstance);
                    if (c != null) return c;
                }
            }
            return null;
        }
        static int Rank(string f) { int i = Array.IndexOf(s_order, Path.GetExtension(f).ToLowerInvariant()); return i < 0 ? 99 : i; }

        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindAll(type);

        static Object LoadFile(string file)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            try
            {
                switch (ext)
                {
                    case ".prefab":
                        return PrefabReader.Read(File.ReadAllText(file), Path.GetFileName(file));
                    case ".mat":
                        return ReadMaterial(File.ReadAllText(file), name);
                    case ".txt":
                        return new TextAsset { name = name, m_text = File.ReadAllText(file) };
                    case ".wav":
                        return ReadAudio(file, name);
                    case ".png":
                        return ReadTexture(file, name);
                }
            }
            catch (Exception e) { Debug.LogError("Resources: cannot read " + file + ": " + e.Message); }
            return null;
        }

        static Material ReadMaterial(string text, string name)
        {
            var m = new Material { name = name };
            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                var k = line.Substring(0, eq).Trim(); var v = line.Substring(eq + 1).Trim();
                switch (k)
                {
                    case "mainTexture":
                        var tex = Load(v, typeof(Texture)) as Texture;
                        if (tex == null) Debug.LogError("material " + name + ": no texture '" + v + "'");
                        m.mainTexture = tex;
                        break;
                    case "color": m.color = (Color)PrefabReader.ParseSimple(typeof(Color), v); break;
                    default:
                        var f = PrefabReader.Floats(v);
                        if (f.Length >= 3) m.SetColor(k, new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f));
                        else if (f.Length == 1) m.SetFloat(k, f[0]);
                        break;
                }
            }
            return m;
        }

        static AudioClip ReadAudio(string file, string name)
        {
            var clip = new AudioClip { name = name };
            var b = File.ReadAllBytes(file);
            // Only the clip's length is taken from the WAVE header, as data size divided by byte
            // rate; no samples are loaded, unlike Unity's AudioClip.
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return clip;
            int pos = 12, byteRate = 0;
            while (pos + 8 <= b.Length)
            {
                var id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4);
                if (id == "fmt " && pos + 24 <= b.Length)
                {
                    byteRate = BitConverter.ToInt32(b, pos + 16);
                }
                else if (id == "data")
                {
                    if (size < 0 || pos + 8 + size > b.Length) size = b.Length - pos - 8;
                    if (byteRate > 0) clip.m_length = (float)size / byteRate;
                    break;
                }
                if (size < 0) break;
                pos += 8 + size + (size & 1);
            }
            return clip;
        }

        static Texture2D ReadTexture(string file, string name)
        {
            int w = 0, h = 0;
            var b = File.ReadAllBytes(file);
            if (b.Length >= 24)
            {
                // Only the width and height are read from the PNG header; the pixels are not
                // decoded, unlike a Unity texture.
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            }
            return new Texture2D(w, h) { name = name };
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_file;

        internal static void ResetAll() { s_values.Clear(); s_file = null; }

        internal static string File
        {
            get => s_file;
            set { s_file = value; s_values.Clear(); Load(); }
        }

        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue) => s_values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        /// <summary>
        /// Every set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { s_values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { s_values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (s_values.Remove(key)) Save(); }

        /// <summary>Writes <c>key TAB type TAB value</c> lines to Engine.PrefsFile (when set).</summary>
        public static void Save()
        {
            if (string.IsNullOrEmpty(s_file)) return;
            var sb = new StringBuilder();
            foreach (var kv in s_values)
            {
                string type = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                string val = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : kv.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : Escape((string)kv.Value);
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(val).Append('\n');
            }
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(s_file));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                System.IO.File.WriteAllText(s_file, sb.ToString());
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: cannot write " + s_file + ": " + e.Message); }
        }

        static void Load()
        {
            if (string.IsNullOrEmpty(s_file) || !System.IO.File.Exists(s_file)) return;
            foreach (var line in System.IO.File.ReadAllLines(s_file))
            {
                var p = line.Split('\t');
                if (p.Length < 3) continue;
                var key = Unescape(p[0]);
                var inv = CultureInfo.InvariantCulture;
                switch (p[1])
                {
                    case "int": if (int.TryParse(p[2], NumberStyles.Integer, inv, out var i)) s_values[key] = i; break;
                    case "float": if (float.TryParse(p[2], NumberStyles.Float, inv, out var f)) s_values[key] = f; break;
                    default: s_values[key] = Unescape(p[2]); break;
                }
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public static class Application
    {
        internal static string s_loadedLevelName = "";

        internal static void ResetAll() { s_loadedLevelName = ""; targetFrameRate = -1; }

        /// <summary>
        /// Always false here, unlike Unity, where it is true when running in the Editor.
        /// </summary>
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => s_loadedLevelName;

        /// <summary>Loads the level at the end of the current frame.</summary>
        public static void LoadLevel(string name) => Engine.RequestLevel(name);
        /// <summary>
        /// These three only add a text line to Engine.Events; no browser opens, the application
        /// keeps running and no image is written, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Engine.Events.Add("url " + url);
        public static void Quit() => Engine.Events.Add("quit");
        public static void CaptureScreenshot(string filename) => Engine.Events.Add("screenshot " + filename);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed, settable string here, unlike Unity, where this read-only property reports the
        /// actual graphics device.
        /// </summary>
        public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 2.0";
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public WWWForm() { }
        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }

    /// <summary>Performs the request synchronously when created (short timeout); failures go to <c>error</c>.</summary>
    public sealed class WWW
    {
        public string url { get; }
        public string error { get; private set; }
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Send(form != null ? new FormUrlEncodedContent(form.m_fields) : null);
        }

        void Send(HttpContent content)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
                {
                    var resp = content != null ? client.PostAsync(url, content).GetAwaiter().GetResult() : client.GetAsync(url).GetAwaiter().GetResult();
                    bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    text = Encoding.UTF8.GetString(bytes);
                    if (!resp.IsSuccessStatusCode) error = ((int)resp.StatusCode) + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.GetBaseException().Message; }
        }
    }
}
