// Stand-in for the Unity engine's rendering, camera, animation, audio and GUI classes (Renderer,
// MeshFilter, Mesh, Material, Texture2D, Camera, ParticleSystem, Animation, AudioSource,
// AudioClip, Gizmos, GUI, GUILayout, Screen), written for this game's scripts. Nothing is drawn
// or heard: the objects hold what is set on them, and sounds are recorded in Engine.Events.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // ---------------------------------------------------------------- rendering

    public class Renderer : Component
    {
        bool m_enabled = true;
        Material[] m_shared = new Material[0];
        [NoClone] bool m_ownsMaterial;

        public bool enabled { get => m_enabled; set => m_enabled = value; }

        public Material sharedMaterial
        {
            get => m_shared.Length > 0 ? m_shared[0] : null;
            set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_ownsMaterial = false; }
        }

        /// <summary>This renderer's own material: a copy of the shared one, made on first use.</summary>
        public Material material
        {
            get
            {
                var s = sharedMaterial;
                if (s == null) return null;
                if (!m_ownsMaterial)
                {
                    var inst = new Material(s);
                    inst.name = s.name + " (Instance)";
                    m_shared[0] = inst;
                    m_ownsMaterial = true;
                }
                return m_shared[0];
            }
            set { sharedMaterial = value; }
        }

        public Bounds bounds
        {
            get
            {
                var t = transform;
                if (t == null) return new Bounds();
                var mf = GetComponent<MeshFilter>();
                var mesh = mf != null ? mf.sharedMesh : null;
                if (mesh != null && mesh.m_vertices.Length > 0)
                {
                    var b = new Bounds(t.TransformPoint(mesh.m_vertices[0]), Vector3.zero);
                    foreach (var v in mesh.m_vertices) b.Encapsulate(t.TransformPoint(v));
                    return b;
                }
                var s = t.lossyScale;
                return new Bounds(t.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        [NoClone] bool m_ownsMesh;
        public Mesh sharedMesh { get => m_mesh; set { m_mesh = value; m_ownsMesh = false; } }
        /// <summary>This filter's own mesh: a copy of the shared one on first use, or a new empty mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_mesh == null) { m_mesh = new Mesh(); m_ownsMesh = true; }
                else if (!m_ownsMesh) { var c = (Mesh)m_mesh.CloneAsset(); c.name = m_mesh.name + " Instance"; m_mesh = c; m_ownsMesh = true; }
                return m_mesh;
            }
            set { m_mesh = value; m_ownsMesh = true; }
        }
    }

    public sealed class Mesh : Object
    {
        internal Vector3[] m_vertices = new Vector3[0];
        int[] m_triangles = new int[0];
        Vector2[] m_uv = new Vector2[0];
        Color[] m_colors = new Color[0];
        Vector3[] m_normals = new Vector3[0];
        Bounds m_bounds;

        public Mesh() { }
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = value == null ? new int[0] : (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Bounds bounds { get => m_bounds; set => m_bounds = value; }
        public void Clear() { m_vertices = new Vector3[0]; m_triangles = new int[0]; m_uv = new Vector2[0]; m_colors = new Color[0]; m_normals = new Vector3[0]; m_bounds = new Bounds(); }
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
            var b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (var v in m_vertices) b.Encapsulate(v);
            m_bounds = b;
        }
        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.m_vertices = (Vector3[])m_vertices.Clone(); m.m_triangles = (int[])m_triangles.Clone();
            m.m_uv = (Vector2[])m_uv.Clone(); m.m_colors = (Color[])m_colors.Clone();
            m.m_normals = (Vector3[])m_normals.Clone();
            return m;
        }
    }

    public sealed class Shader : Object
    {
        public Shader(string name) { this.name = name; }
    }

    public class Material : Object
    {
        Dictionary<string, float> m_floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        public Shader shader;

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
        }
        internal Material() { shader = new Shader("Diffuse"); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetFloat(string n, float v) => m_floats[n] = v;
        public void SetColor(string n, Color c) => m_colors[n] = c;
        public Color GetColor(string n) => m_colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetTexture(string n, Texture t) => m_textures[n] = t;
        public Texture GetTexture(string n) => m_textures.TryGetValue(n, out var t) ? t : null;
        internal override Object CloneAsset()
        {
            return new Material(this);
        }
    }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        /// <summary>width*height pixels, all clear (the art is blank placeholder art).</summary>
        public Color[] GetPixels() => new Color[m_width * m_height];
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first active, enabled Camera on an object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var g in Engine.s_objects)
                {
                    if (g.tag != "MainCamera" || !g.Live) continue;
                    foreach (var c in g.m_components) if (c is Camera cam && !cam.m_destroyed && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>
        /// This stub always maps as an orthographic camera, while Unity's Camera uses its own
        /// projection, which is perspective by default. orthographicSize is taken as half the
        /// screen height in world units, so on a 640-pixel-high screen with size 5 one pixel is 5 /
        /// 320 = 0.015625 units, and p.z passes through as the local depth.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var t = transform;
            float u = orthographicSize / (Screen.height / 2f);   // world units per pixel
            var local = new Vector3((p.x - Screen.width / 2f) * u, (p.y - Screen.height / 2f) * u, p.z);
            return t.position + t.rotation * local;
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public bool loop = true;
    }

    // ---------------------------------------------------------------- animation

    /// <summary>A named clip with a length in seconds; prefabs write <c>{name=Open length=0.5}</c>.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public AnimationClip() { }
    }

    public class AnimationState
    {
        internal AnimationClip m_clip;
        public float time;
        public string name => m_clip.name;
    }

    /// <summary>Plays its clips once each, in turn when queued (no clip loops).</summary>
    public class Animation : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public bool playAutomatically = true;
        [NoClone] Dictionary<string, AnimationState> m_states;
        [NoClone] AnimationState m_current;
        [NoClone] readonly List<AnimationState> m_queue = new List<AnimationState>();

        AnimationState State(string n)
        {
            if (m_states == null)
            {
                m_states = new Dictionary<string, AnimationState>();
                foreach (var c in clips) if (c != null && !m_states.ContainsKey(c.name)) m_states[c.name] = new AnimationState { m_clip = c };
            }
            return n != null && m_states.TryGetValue(n, out var s) ? s : null;
        }

        public bool isPlaying => m_current != null;
        public bool IsPlaying(string name) => m_current != null && m_current.name == name;

        public bool Play(string animation)
        {
            var s = State(animation);
            if (s == null) return false;
            m_queue.Clear();
            s.time = 0f;
            m_current = s;
            return true;
        }
        public AnimationState PlayQueued(string animation)
        {
            var s = State(animation);
            if (s == null) return null;
            if (m_current == null) { Play(animation); return s; }
            m_queue.Add(s);
            return s;
        }
        public void Stop() { m_current = null; m_queue.Clear(); }

        internal void Advance(float dt)
        {
            if (!enabled || m_current == null) return;
            var s = m_current;
            s.time += dt;
            if (s.m_clip.length <= 0f || s.time < s.m_clip.length) return;
            float over = s.time - s.m_clip.length;
            m_current = null;
            if (m_queue.Count > 0)
            {
                var next = m_queue[0]; m_queue.RemoveAt(0);
                next.time = Mathf.Max(0f, over);
                m_current = next;
            }
        }
    }

    // ---------------------------------------------------------------- audio

    public sealed class AudioClip : Object
    {
        internal float m_length;
        public float length => m_length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        [NoClone] bool m_playing;
        [NoClone] float m_time;

        public bool isPlaying => m_playing && clip != null && (loop || m_time < clip.length);

        public void Play()
        {
            if (clip == null) return;
            m_playing = true; m_time = 0f;
            Record(clip, volume);
        }
        public void Stop() { m_playing = false; m_time = 0f; }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Record(c, volume * volumeScale); }

        /// <summary>
        /// Unity plays the sound. This stub only appends a line such as "sound &lt;clip name&gt;
        /// vol=0.5 pitch=1" to Engine.Events, with the numbers written in invariant culture.
        /// </summary>
        void Record(AudioClip c, float vol) => Engine.Events.Add("sound " + c.name + " vol=" + F(vol) + " pitch=" + F(pitch));
        static string F(float f) => f.ToString(CultureInfo.InvariantCulture);

        internal override void EngineAwake() { if (playOnAwake && clip != null && enabled) Play(); }
        internal void Advance(float dt)
        {
            if (!m_playing || clip == null) return;
            m_time += dt * Mathf.Abs(pitch);
            if (m_time >= clip.length)
            {
                if (loop && clip.length > 0f) m_time %= clip.length;
                else if (!loop) { m_playing = false; }
            }
        }
    }

    public class AudioListener : Behaviour { }

    // ---------------------------------------------------------------- debug drawing and GUI (nothing is drawn)

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class GUI
    {
        public static Color color = Color.white;
    }

    public static class GUILayout
    {
        /// <summary>
        /// Unity draws the label. This stub only appends the text to Engine.Labels.
        /// </summary>
        public static void Label(string text) => Engine.Labels.Add(text);
    }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real window size. This stub returns Engine.ScreenWidth and
        /// ScreenHeight, which a host may set and Engine.Reset puts back to 960 by 640.
        /// </summary>
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
    }
}
