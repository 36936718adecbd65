// Stand-in for the Unity engine's rendering, camera, animation, audio and GUI classes (Renderer,
// MeshFilter, Mesh, Material, Texture2D, Camera, ParticleSystem, Animation, AudioSource,
// AudioClip, Gizmos, GUI, GUILayout, Screen), written for this game's scripts. Nothing is drawn
// or heard: the objects hold what is set on them, and sounds are recorded in Engine.Events.
using System;
using System.Collections;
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
        public bool isVisible => m_enabled && m_go != null && m_go.Live;
        public bool castShadows, receiveShadows;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public Material sharedMaterial
        {
            get => m_shared.Length > 0 ? m_shared[0] : null;
            set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_ownsMaterial = false; }
        }
        public Material[] sharedMaterials { get => (Material[])m_shared.Clone(); set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); m_ownsMaterial = false; } }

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
        public Material[] materials
        {
            get { if (m_shared.Length > 0) { var _ = material; } return (Material[])m_shared.Clone(); }
            set => sharedMaterials = value;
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

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount;
        Vector3[] m_positions = new Vector3[0];
        public void SetVertexCount(int count) { positionCount = count; Array.Resize(ref m_positions, count); }
        public void SetPosition(int index, Vector3 position) { if (index >= m_positions.Length) SetVertexCount(index + 1); m_positions[index] = position; }
        public Vector3 GetPosition(int index) => m_positions[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f, startWidth = 1f, endWidth = 1f;
        public bool autodestruct;
        public void Clear() { }
    }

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
        Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        Vector3[] m_normals = new Vector3[0];
        Vector4[] m_tangents = new Vector4[0];
        Bounds m_bounds;

        public Mesh() { }
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = value == null ? new int[0] : (int[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_uv2.Clone(); set => m_uv2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_colors.Clone(); set => m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_normals.Clone(); set => m_normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_tangents.Clone(); set => m_tangents = value == null ? new Vector4[0] : (Vector4[])value.Clone(); }
        public int vertexCount => m_vertices.Length;
        public Bounds bounds { get => m_bounds; set => m_bounds = value; }
        public void Clear() { m_vertices = new Vector3[0]; m_triangles = new int[0]; m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0]; m_bounds = new Bounds(); }
        public void Clear(bool keepVertexLayout) => Clear();
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
            var b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (var v in m_vertices) b.Encapsulate(v);
            m_bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            for (int i = 0; i + 2 < m_triangles.Length; i += 3)
            {
                int a = m_triangles[i], b = m_triangles[i + 1], c = m_triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                var f = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
        public void Optimize() { }
        public void MarkDynamic() { }
        internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.m_vertices = (Vector3[])m_vertices.Clone(); m.m_triangles = (int[])m_triangles.Clone();
            m.m_uv = (Vector2[])m_uv.Clone(); m.m_uv2 = (Vector2[])m_uv2.Clone(); m.m_colors = (Color[])m_colors.Clone();
            m.m_normals = (Vector3[])m_normals.Clone(); m.m_tangents = (Vector4[])m_tangents.Clone();
            return m;
        }
    }

    public sealed class Shader : Object
    {
        public Shader(string name) { this.name = name; }
        public static Shader Find(string name) => new Shader(name);
        public bool isSupported => true;
    }

    public class Material : Object
    {
        Dictionary<string, float> m_floats = new Dictionary<string, float>();
        Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();
        public Shader shader;
        public int renderQueue = -1;

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(string contents) { shader = new Shader(contents); }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader; renderQueue = source.renderQueue;
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
        }
        internal Material() { shader = new Shader("Diffuse"); }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public void SetFloat(string n, float v) => m_floats[n] = v;
        public float GetFloat(string n) => m_floats.TryGetValue(n, out var v) ? v : 0f;
        public void SetInt(string n, int v) => m_floats[n] = v;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetColor(string n, Color c) => m_colors[n] = c;
        public Color GetColor(string n) => m_colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetTexture(string n, Texture t) => m_textures[n] = t;
        public Texture GetTexture(string n) => m_textures.TryGetValue(n, out var t) ? t : null;
        public void SetTextureOffset(string n, Vector2 o) => m_offsets[n] = o;
        public Vector2 GetTextureOffset(string n) => m_offsets.TryGetValue(n, out var o) ? o : Vector2.zero;
        public void SetTextureScale(string n, Vector2 s) => m_scales[n] = s;
        public Vector2 GetTextureScale(string n) => m_scales.TryGetValue(n, out var s) ? s : Vector2.one;
        public void SetVector(string n, Vector4 v) { m_colors[n] = new Color(v.x, v.y, v.z, v.w); }
        public Vector4 GetVector(string n) { var c = GetColor(n); return new Vector4(c.r, c.g, c.b, c.a); }
        public bool HasProperty(string n) => m_floats.ContainsKey(n) || m_colors.ContainsKey(n) || m_textures.ContainsKey(n);
        public void CopyPropertiesFromMaterial(Material m)
        {
            m_floats = new Dictionary<string, float>(m.m_floats); m_colors = new Dictionary<string, Color>(m.m_colors);
            m_textures = new Dictionary<string, Texture>(m.m_textures);
        }
        internal override Object CloneAsset()
        {
            var m = new Material(this);
            return m;
        }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
        public int anisoLevel = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format = TextureFormat.RGBA32;
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_width = width; m_height = height; this.format = format; }
        /// <summary>width*height pixels; clear unless set (the art is blank placeholder art).</summary>
        public Color[] GetPixels() => m_pixels != null ? (Color[])m_pixels.Clone() : new Color[m_width * m_height];
        public Color GetPixel(int x, int y)
        {
            if (m_pixels == null || m_width == 0 || m_height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1);
            return m_pixels[y * m_width + x];
        }
        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
            if (m_pixels == null) m_pixels = new Color[m_width * m_height];
            m_pixels[y * m_width + x] = c;
        }
        public void SetPixels(Color[] colors) { m_pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int width, int height) { m_width = width; m_height = height; m_pixels = null; return true; }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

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
        public static Camera current => main;
        public static Camera[] allCameras
        {
            get
            {
                var r = new List<Camera>();
                foreach (var g in Engine.s_objects) if (g.Live) foreach (var c in g.m_components) if (c is Camera cam && !cam.m_destroyed && cam.enabled) r.Add(cam);
                return r.ToArray();
            }
        }

        public float aspect => (float)Screen.width / Mathf.Max(1, Screen.height);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // World units per pixel at depth z (for a perspective camera), or of the orthographic view.
        float UnitsPerPixel(float z) => orthographic
            ? orthographicSize / (Screen.height / 2f)
            : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) / (Screen.height / 2f);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var t = transform;
            float u = UnitsPerPixel(p.z);
            var local = new Vector3((p.x - Screen.width / 2f) * u, (p.y - Screen.height / 2f) * u, p.z);
            return t.position + t.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (w - t.position);
            float u = UnitsPerPixel(local.z);
            if (u == 0f) u = 1e-6f;
            return new Vector3(local.x / u + Screen.width / 2f, local.y / u + Screen.height / 2f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Vector3 WorldToViewportPoint(Vector3 w) => ScreenToViewportPoint(WorldToScreenPoint(w));
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
            var o = transform.position;
            return new Ray(o, ScreenToWorldPoint(new Vector3(p.x, p.y, 1f)) - o);
        }
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public float emissionRate = 10f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float duration = 5f;
        public float startDelay, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation, gravityModifier;
        public Color startColor = Color.white;
        public float playbackSpeed = 1f;
        public int maxParticles = 1000;
        [NoClone] bool m_playing, m_paused;
        [NoClone] float m_time;
        [NoClone] int m_emitted;

        public bool isPlaying => m_playing && !m_paused;
        public bool isPaused => m_paused;
        public bool isStopped => !m_playing;
        public float time { get => m_time; set => m_time = value; }
        public int particleCount => m_emitted;
        public void Play() { m_playing = true; m_paused = false; }
        public void Play(bool withChildren) => Play();
        public void Stop() { m_playing = false; m_paused = false; }
        public void Stop(bool withChildren) => Stop();
        public void Pause() { m_paused = true; }
        public void Pause(bool withChildren) => Pause();
        public void Clear() { m_emitted = 0; }
        public void Clear(bool withChildren) => Clear();
        public void Emit(int count) { m_emitted += count; }
        public void Simulate(float t) { Advance(t); }
        public bool IsAlive() => m_playing || m_emitted > 0;
        internal override void EngineAwake() { if (playOnAwake) Play(); }
        internal void Advance(float dt)
        {
            if (!m_playing || m_paused) return;
            m_time += dt * playbackSpeed;
            if (!loop && m_time >= duration) { m_playing = false; m_emitted = 0; }
        }
    }

    // ---------------------------------------------------------------- animation

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>A named clip with a length in seconds; prefabs write <c>{name=Open length=0.5 loop=1}</c>.</summary>
    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public WrapMode wrapMode = WrapMode.Default;
        public float frameRate = 60f;
        public AnimationClip() { }
        internal bool Loops => loop || wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
    }

    public class AnimationState
    {
        internal AnimationClip m_clip;
        public float time;
        public float speed = 1f;
        public float weight = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        public AnimationClip clip => m_clip;
        public string name => m_clip.name;
        public float length => m_clip.length;
        public float normalizedTime { get => m_clip.length > 0 ? time / m_clip.length : 0f; set => time = value * m_clip.length; }
        internal bool Loops => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || (wrapMode == WrapMode.Default && m_clip.Loops);
    }

    public class Animation : Behaviour, IEnumerable
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode = WrapMode.Default;
        [NoClone] Dictionary<string, AnimationState> m_states;
        [NoClone] AnimationState m_current;
        [NoClone] readonly List<AnimationState> m_queue = new List<AnimationState>();

        AnimationState State(string n)
        {
            if (m_states == null)
            {
                m_states = new Dictionary<string, AnimationState>();
                foreach (var c in clips) if (c != null && !m_states.ContainsKey(c.name)) m_states[c.name] = new AnimationState { m_clip = c, wrapMode = wrapMode };
                if (clip != null && !m_states.ContainsKey(clip.name)) m_states[clip.name] = new AnimationState { m_clip = clip, wrapMode = wrapMode };
            }
            return n != null && m_states.TryGetValue(n, out var s) ? s : null;
        }
        public AnimationState this[string name] => State(name);
        public int GetClipCount() { State(null); return m_states.Count; }
        public void AddClip(AnimationClip c, string newName)
        {
            State(null);
            var copy = c; if (c.name != newName) { copy = (AnimationClip)c.CloneAsset(); copy.name = newName; }
            clips.Add(copy);
            m_states[newName] = new AnimationState { m_clip = copy, wrapMode = wrapMode };
        }

        public bool isPlaying => m_current != null;
        public bool IsPlaying(string name) => m_current != null && m_current.name == name;

        public bool Play() => clip != null ? Play(clip.name) : (clips.Count > 0 && clips[0] != null && Play(clips[0].name));
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var s = State(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            if (m_current != null && m_current != s) m_current.enabled = false;
            m_queue.Clear();
            s.time = 0f; s.enabled = true;
            m_current = s;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers);
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            var s = State(animation);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || m_current == null) { Play(animation); return s; }
            m_queue.Add(s);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) => PlayQueued(animation);
        public void Stop() { if (m_current != null) m_current.enabled = false; m_current = null; m_queue.Clear(); }
        public void Stop(string name) { if (IsPlaying(name)) Stop(); }
        public void Rewind() { if (m_current != null) m_current.time = 0f; }
        public void Sample() { }

        internal override void EngineAwake() { if (playAutomatically && clip != null) Play(clip.name); }
        internal void Advance(float dt)
        {
            if (!enabled || m_current == null) return;
            var s = m_current;
            s.time += dt * s.speed;
            if (s.m_clip.length <= 0f || s.time < s.m_clip.length) return;
            if (s.Loops && m_queue.Count == 0) { s.time = s.m_clip.length > 0 ? s.time % s.m_clip.length : 0f; return; }
            float over = s.time - s.m_clip.length;
            s.enabled = false;
            m_current = null;
            if (m_queue.Count > 0)
            {
                var next = m_queue[0]; m_queue.RemoveAt(0);
                next.time = Mathf.Max(0f, over); next.enabled = true;
                m_current = next;
            }
        }

        public IEnumerator GetEnumerator() { State(null); return new List<AnimationState>(m_states.Values).GetEnumerator(); }
    }

    // ---------------------------------------------------------------- audio

    public sealed class AudioClip : Object
    {
        internal float m_length;
        internal int m_samples, m_channels = 1, m_frequency = 44100;
        public float length => m_length;
        public int samples => m_samples;
        public int channels => m_channels;
        public int frequency => m_frequency;
        public bool isReadyToPlay => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_samples = lengthSamples, m_channels = channels, m_frequency = frequency, m_length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        public float panStereo;
        public float minDistance = 1f, maxDistance = 500f;
        public int priority = 128;
        [NoClone] bool m_playing;
        [NoClone] float m_time;

        public float time { get => m_time; set => m_time = value; }
        public bool isPlaying => m_playing && clip != null && (loop || m_time < clip.length);

        public void Play()
        {
            if (clip == null) return;
            m_playing = true; m_time = 0f;
            Record(clip, volume);
        }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() { m_playing = false; m_time = 0f; }
        public void Pause() { m_playing = false; }
        public void UnPause() { if (clip != null) m_playing = true; }
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Record(c, volume * volumeScale); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) => PlayClipAtPoint(c, position, 1f);
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float vol)
        {
            if (c != null) Engine.Events.Add("sound " + c.name + " vol=" + F(vol) + " pitch=1");
        }

        void Record(AudioClip c, float vol)
        {
            if (mute) return;
            Engine.Events.Add("sound " + c.name + " vol=" + F(vol) + " pitch=" + F(pitch));
        }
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

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    // ---------------------------------------------------------------- debug drawing and GUI (nothing is drawn)

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public class GUIContent
    {
        public string text; public Texture image; public string tooltip;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public static GUIContent none => new GUIContent("");
    }
    public class GUIStyle
    {
        public int fontSize;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) fontSize = other.fontSize; }
        public static GUIStyle none => new GUIStyle();
    }
    public sealed class GUILayoutOption { }
    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        public static GUISkin skin = new GUISkin();
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void Label(Rect position, string text) => Engine.Labels.Add(text);
        public static void Label(Rect position, string text, GUIStyle style) => Engine.Labels.Add(text);
        public static void Label(Rect position, GUIContent content) => Engine.Labels.Add(content?.text);
        public static void Box(Rect position, string text) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
        public static bool Button(Rect position, string text, GUIStyle style) => false;
        public static bool Button(Rect position, Texture image) => false;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) => Engine.Labels.Add(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Engine.Labels.Add(text);
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width => Engine.ScreenWidth;
        public static int height => Engine.ScreenHeight;
        public static float dpi => 160f;
        public static bool fullScreen = true;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
        public static void SetResolution(int width, int height, bool fullscreen) { Engine.ScreenWidth = width; Engine.ScreenHeight = height; }
    }
}
