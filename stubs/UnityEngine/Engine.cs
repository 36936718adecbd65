// Stand-in for the Unity engine's player loop (object registry, script messages, Invoke,
// destroys, level loading) plus the small host API that the example and the tests
// use to drive it, written for this game's scripts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static int s_nextId;
        internal static readonly List<GameObject> s_objects = new List<GameObject>();      // scene objects, creation order
        internal static readonly List<GameObject> s_templates = new List<GameObject>();    // prefab templates
        internal static readonly List<Component> s_components = new List<Component>();     // scene components, creation order
        static readonly List<WeakReference<Object>> s_assets = new List<WeakReference<Object>>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static string s_pendingLevel;
        static bool s_compactNeeded;

        // ---------------------------------------------------------------- host API

        /// <summary>Things a player would notice: "sound ...", "url ...", "quit", "screenshot ...", "load ...".</summary>
        public static readonly List<string> Events = new List<string>();
        /// <summary>GUILayout.Label texts of the current frame (cleared at the start of each frame).</summary>
        public static readonly List<string> Labels = new List<string>();
        /// <summary>Debug.LogError output, exceptions thrown by scripts and bad prefab lines.</summary>
        public static readonly List<string> Errors = new List<string>();

        public static int ScreenWidth = 960;
        public static int ScreenHeight = 640;

        public static void RegisterScene(string name, Action builder) => s_scenes[name] = builder;

        /// <summary>Loads a scene now: destroys roots not kept with DontDestroyOnLoad, then runs the builder.</summary>
        public static void LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered");
                return;
            }
            Events.Add("load " + name);
            foreach (var g in s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent == null && !g.m_dontDestroy) DestroyNow(g);
            s_pendingDestroy.RemoveAll(p => !Object.Alive(p.Key));
            Application.s_loadedLevelName = name;
            Compact();
            builder?.Invoke();
        }

        /// <summary>Steps one frame of dt seconds.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            Labels.Clear();
            Time.s_frameCount++;
            Time.s_realtime += dt;
            Time.s_deltaTime = dt;
            Time.s_time += Time.s_deltaTime;
            Input.BeginFrame();

            RunStarts();
            // fixed steps
            float fdt = Time.fixedDeltaTime;
            // Fixed steps catch up with no limit. Unity stops at Time.maximumDeltaTime per frame,
            // but here Step(1f) with a fixed step of 0.02 runs all 50 fixed steps, and deltaTime
            // is the host's dt unclamped. The 1e-5 margin lets a step that is due despite float
            // drift still run.
            while (fdt > 0f && Time.s_fixedTime + fdt <= Time.s_time + 1e-5f)
            {
                Time.s_fixedTime += fdt;
                Time.s_inFixed = true;
                try
                {
                    ForEachBehaviour(Msg.FixedUpdate);
                    Physics.Simulate(fdt);
                }
                finally { Time.s_inFixed = false; }
            }
            RunStarts();
            ForEachBehaviour(Msg.Update);
            RunInvokes();
            AdvanceBuiltins(Time.s_deltaTime);
            ForEachBehaviour(Msg.LateUpdate);
            ForEachBehaviour(Msg.OnGUI);
            RunDestroys();
            if (s_pendingLevel != null) { var l = s_pendingLevel; s_pendingLevel = null; LoadScene(l); }
            Compact();
        }

        /// <summary>Steps 60 frames a second for the given time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < frames; i++) Step(1f / 60f);
        }

        /// <summary>Mouse position in screen pixels ((0,0) bottom-left) and button 0; also drives
        /// "Fire1" and, while down, one touch (unless SetTouches set some).</summary>
        public static void SetMouse(Vector3 screenPos, bool down) => Input.SetMouse(screenPos, down);
        /// <summary>Axis "Mouse ScrollWheel" for the next frame only.</summary>
        public static void SetScroll(float value) => Input.SetScroll(value);
        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
        /// <summary>Touches by screen position (for a pinch); no arguments = back to the mouse-driven touch.</summary>
        public static void SetTouches(params Vector2[] positions) => Input.SetTouches(positions);

        /// <summary>PlayerPrefs file (null = memory only): loaded when set, saved on every change.</summary>
        public static string PrefsFile { get => PlayerPrefs.File; set => PlayerPrefs.File = value; }
        /// <summary>Folder that Resources.Load reads (null = "Resources" beside the application).</summary>
        public static string ResourcesPath { get => s_resourcesPath; set { s_resourcesPath = value; Resources.ResetAll(); } }
        static string s_resourcesPath;

        /// <summary>Called at the end of Reset: a host puts back statics of its own there.</summary>
        public static event Action OnReset;

        /// <summary>Destroys everything and restores every engine setting to its default.</summary>
        public static void Reset()
        {
            foreach (var g in s_objects.ToArray())
                if (!g.m_destroyed && g.m_transform.m_parent == null) { try { DestroyNow(g); } catch (Exception) { } }
            foreach (var g in s_templates) MarkDestroyed(g);
            s_objects.Clear(); s_templates.Clear(); s_components.Clear(); s_assets.Clear();
            s_pendingDestroy.Clear(); s_scenes.Clear(); s_pendingLevel = null;
            s_invokes.Clear();
            Events.Clear(); Labels.Clear(); Errors.Clear();
            ScreenWidth = 960; ScreenHeight = 640;
            Time.ResetAll(); Input.ResetAll(); Physics.ResetAll();
            PlayerPrefs.ResetAll();
            Resources.ResetAll();
            Application.ResetAll();
            // Every Reset sets this fixed string whatever the machine, while Unity reports the
            // real graphics API and version.
            SystemInfo.graphicsDeviceVersion = "OpenGL ES 2.0";
            GUI.color = Color.white;
            // Unity seeds Random differently each run. This stub reseeds with 1 on every Reset, so
            // the sequence restarts from the same seed.
            Random.s_rng = new System.Random(1);
            OnReset?.Invoke();
        }

        // ---------------------------------------------------------------- registry

        internal static void RegisterGameObject(GameObject g)
        {
            if (g.m_template) s_templates.Add(g); else s_objects.Add(g);
        }
        internal static void RegisterAsset(Object o)
        {
            s_assets.Add(new WeakReference<Object>(o));
            if (s_assets.Count > 4096 && s_assets.Count % 1024 == 0) s_assets.RemoveAll(w => !w.TryGetTarget(out var t) || t.m_destroyed);
        }

        static readonly Dictionary<string, Type> s_typeCache = new Dictionary<string, Type>();
        /// <summary>Finds a type by simple (or full) name across the loaded assemblies.</summary>
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_typeCache.TryGetValue(name, out var t)) return t;
            Type found = null;
            var self = typeof(Engine).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                // only the engine and assemblies built against it can hold component types
                if (asm != self && Array.TrueForAll(asm.GetReferencedAssemblies(), r => r.Name != self.GetName().Name)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var ty in types)
                {
                    if (ty == null || ty.IsNested && !ty.IsNestedPublic) continue;
                    if ((ty.Name == name || ty.FullName == name) && typeof(Object).IsAssignableFrom(ty)) { found = ty; break; }
                }
                if (found != null) break;
            }
            if (found == null && !s_loadedReferences)
            {
                // Assemblies load lazily: pull in the host's references (Game, Plugins, ...) once and retry.
                s_loadedReferences = true;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var r in asm.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
                foreach (var n in new[] { "Game", "Plugins" })
                    try { Assembly.Load(new AssemblyName(n)); } catch (Exception) { }
                return FindType(name);
            }
            if (found != null || s_loadedReferences) s_typeCache[name] = found;
            return found;
        }
        static bool s_loadedReferences;

        internal static Object[] FindObjects(Type type, bool firstOnly)
        {
            var r = new List<Object>();
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                foreach (var g in s_objects)
                {
                    if (!g.Live) continue;
                    if (type.IsInstanceOfType(g)) { r.Add(g); if (firstOnly) return r.ToArray(); }
                    foreach (var c in g.m_components)
                        if (!c.m_destroyed && type.IsInstanceOfType(c)) { r.Add(c); if (firstOnly) return r.ToArray(); }
                }
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                foreach (var w in s_assets)
                    if (w.TryGetTarget(out var o) && !o.m_destroyed && type.IsInstanceOfType(o)) { r.Add(o); if (firstOnly) break; }
            return r.ToArray();
        }

        /// <summary>Everything, including templates, inactive objects and assets.</summary>
        internal static Object[] FindAll(Type type)
        {
            var r = new List<Object>();
            foreach (var list in new[] { s_objects, s_templates })
                foreach (var g in list)
                {
                    if (g.m_destroyed) continue;
                    if (type.IsInstanceOfType(g)) r.Add(g);
                    foreach (var c in g.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) r.Add(c);
                }
            foreach (var w in s_assets)
                if (w.TryGetTarget(out var o) && !o.m_destroyed && type.IsInstanceOfType(o)) r.Add(o);
            return r.ToArray();
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            bool path = name.IndexOf('/') >= 0;
            foreach (var g in s_objects)
            {
                if (!g.Live) continue;
                if (!path) { if (g.name == name) return g; continue; }
                string p = PathOf(g);
                if (name[0] == '/' ? p == name : (p == name || p.EndsWith("/" + name, StringComparison.Ordinal))) return g;
            }
            return null;
        }
        static string PathOf(GameObject g)
        {
            string p = "/" + g.name;
            for (var t = g.m_transform.m_parent; t != null; t = t.m_parent) p = "/" + t.m_go.name + p;
            return p;
        }

        // ---------------------------------------------------------------- components and lifecycle

        internal static Component AddComponent(GameObject g, Type type, bool requirements)
        {
            if (g == null || g.m_destroyed) return null;
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added");
                return null;
            }
            if (type == typeof(Transform)) return g.m_transform;
            if (requirements)
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    if (g.GetComponent(rc.m_Type0) == null) AddComponent(g, rc.m_Type0, true);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(g, c);
            if (g.Live) AwakeOne(c);
            return c;
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.m_go = g;
            g.m_components.Add(c);
            if (!g.m_template) s_components.Add(c);
        }

        /// <summary>Sends Awake to every component of the subtree that has not had it.</summary>
        internal static void Refresh(GameObject root)
        {
            if (root == null || root.m_destroyed || root.m_template || root.m_building) return;
            RefreshTree(root.m_transform);
        }
        static void RefreshTree(Transform t)
        {
            var g = t.m_go;
            if (g.m_destroyed) return;
            foreach (var c in g.m_components.ToArray()) AwakeOne(c);
            foreach (var ch in t.m_children.ToArray()) RefreshTree(ch);
        }

        // Awake (once, when its object is live).
        static void AwakeOne(Component c)
        {
            var g = c.m_go;
            if (c.m_destroyed || g == null || g.m_destroyed || !g.m_components.Contains(c)) return;
            if (!c.m_awoken)
            {
                if (!g.Live) return;
                c.m_awoken = true;
                try { c.EngineAwake(); } catch (Exception e) { Report(e, c); }
                if (c is MonoBehaviour mb0)
                {
                    var a = Messages.Get(mb0.GetType()).Awake;
                    if (a != null) Call(mb0, a, null);
                }
            }
            if (c is Behaviour b) SyncEnabled(b);
        }

        /// <summary>
        /// This only catches up a missed Awake and sends no OnEnable or OnDisable. Unity sends
        /// those to a behaviour as it is enabled or disabled, and Messages here has no entry for
        /// them.
        /// </summary>
        internal static void SyncEnabled(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (mb.m_destroyed) return;
            var g = mb.m_go;
            if (g == null || g.m_template || g.m_building) return;
            if (!mb.m_awoken && g.Live) { AwakeOne(mb); return; }
        }

        enum Msg { FixedUpdate, Update, LateUpdate, OnGUI }

        static bool Runnable(MonoBehaviour mb) => !mb.m_destroyed && mb.m_awoken && mb.enabled && mb.m_go != null && mb.m_go.Live;

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.m_started || !Runnable(mb)) return;
            mb.m_started = true;
            var s = Messages.Get(mb.GetType()).Start;
            if (s != null) Call(mb, s, null);
        }

        static void RunStarts()
        {
            int n = s_components.Count;
            for (int i = 0; i < n; i++)
                if (s_components[i] is MonoBehaviour mb && !mb.m_started) EnsureStarted(mb);
        }

        static void ForEachBehaviour(Msg msg)
        {
            int n = s_components.Count;
            for (int i = 0; i < n; i++)
            {
                if (!(s_components[i] is MonoBehaviour mb) || !Runnable(mb)) continue;
                var t = Messages.Get(mb.GetType());
                MethodInfo m = msg == Msg.Update ? t.Update : msg == Msg.FixedUpdate ? t.FixedUpdate : msg == Msg.LateUpdate ? t.LateUpdate : t.OnGUI;
                if (m == null) continue;
                if (!mb.m_started) { EnsureStarted(mb); if (!Runnable(mb)) continue; }
                Call(mb, m, null);
            }
        }

        static void AdvanceBuiltins(float dt)
        {
            int n = s_components.Count;
            for (int i = 0; i < n; i++)
            {
                var c = s_components[i];
                if (c.m_destroyed || !c.m_go.Live) continue;
                if (c is Animation an) an.Advance(dt);
                else if (c is AudioSource au) au.Advance(dt);
            }
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e, mb); }
            catch (Exception e) when (!(e is TargetInvocationException)) { Report(e, mb); }
            return null;
        }

        internal static void Report(Exception e, Object context)
        {
            string s = "exception in " + (Object.Alive(context) ? context.ToString() : "?") + ": " + e;
            Errors.Add(s);
            Console.Error.WriteLine(s);
        }

        internal sealed class Messages
        {
            static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
            readonly Type m_type;
            readonly Dictionary<string, MethodInfo> m_byName = new Dictionary<string, MethodInfo>();
            public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDestroy,
                OnTriggerEnter, OnTriggerStay, OnTriggerExit;

            public static Messages Get(Type t)
            {
                if (!s_cache.TryGetValue(t, out var m)) { m = new Messages(t); s_cache[t] = m; }
                return m;
            }
            Messages(Type t)
            {
                m_type = t;
                Awake = Find("Awake", null); Start = Find("Start", null); Update = Find("Update", null);
                FixedUpdate = Find("FixedUpdate", null); LateUpdate = Find("LateUpdate", null); OnGUI = Find("OnGUI", null);
                OnDestroy = Find("OnDestroy", null);
                OnTriggerEnter = Find("OnTriggerEnter", typeof(Collider)); OnTriggerStay = Find("OnTriggerStay", typeof(Collider));
                OnTriggerExit = Find("OnTriggerExit", typeof(Collider));
            }
            // A message method: declared in a script class (not in the engine), instance, no parameters or one of argType.
            MethodInfo Find(string name, Type argType)
            {
                for (var t = m_type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        var ps = m.GetParameters();
                        if (ps.Length == 0 || (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))) return m;
                    }
                return null;
            }
            public MethodInfo ByName(string name)
            {
                if (m_byName.TryGetValue(name, out var r)) return r;
                MethodInfo best = null;
                for (var t = m_type; t != null && best == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            if (best == null || m.GetParameters().Length == 0) best = m;
                        }
                m_byName[name] = best;
                return best;
            }
        }

        // ---------------------------------------------------------------- Invoke

        sealed class InvokeEntry { public MonoBehaviour mb; public string name; public float due; public long seq; }
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static long s_invokeSeq;

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
        {
            if (Messages.Get(mb.GetType()).ByName(name) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_invokes.Add(new InvokeEntry { mb = mb, name = name, due = Time.time + delay, seq = ++s_invokeSeq });
        }

        static void RunInvokes()
        {
            float now = Time.s_time;
            var due = s_invokes.FindAll(e => e.due <= now + 1e-6f);
            if (due.Count == 0) return;
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
            foreach (var e in due)
            {
                if (!s_invokes.Remove(e)) continue;
                if (e.mb.m_destroyed) continue;
                var m = Messages.Get(e.mb.GetType()).ByName(e.name);
                if (m != null) Call(e.mb, m, null);
            }
        }



        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object o, float delay)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g && g.m_template || o is Component c && c.m_go != null && c.m_go.m_template)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.s_time + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            float now = Time.s_time;
            var due = s_pendingDestroy.FindAll(p => p.Value <= now + 1e-6f);
            if (due.Count == 0) return;
            s_pendingDestroy.RemoveAll(p => p.Value <= now + 1e-6f);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g) DestroyGameObject(g);
            else if (o is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (o is Component c) DestroyComponent(c);
            else o.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject g)
        {
            var all = new List<GameObject>();
            Gather(g.m_transform, all);
            foreach (var x in all)
                foreach (var c in x.m_components.ToArray())
                    if (!c.m_destroyed) SendDestroyMessages(c);
            g.m_transform.m_parent?.m_children.Remove(g.m_transform);
            g.m_transform.m_parent = null;
            foreach (var x in all) MarkDestroyed(x);
        }
        static void Gather(Transform t, List<GameObject> all)
        {
            all.Add(t.m_go);
            foreach (var c in t.m_children) Gather(c, all);
        }
        static void MarkDestroyed(GameObject g)
        {
            foreach (var c in g.m_components) c.m_destroyed = true;
            g.m_destroyed = true;
            s_compactNeeded = true;
        }
        static void SendDestroyMessages(Component c)
        {
            try { c.EngineDestroy(); } catch (Exception e) { Report(e, c); }
            if (c is MonoBehaviour mb && mb.m_awoken)
            {
                var t = Messages.Get(mb.GetType());
                if (t.OnDestroy != null) Call(mb, t.OnDestroy, null);
            }
        }
        static void DestroyComponent(Component c)
        {
            SendDestroyMessages(c);
            c.m_go?.m_components.Remove(c);
            c.m_destroyed = true;
            s_compactNeeded = true;
        }

        static void Compact()
        {
            if (!s_compactNeeded) return;
            s_compactNeeded = false;
            s_objects.RemoveAll(g => g.m_destroyed);
            s_components.RemoveAll(c => c.m_destroyed);
            s_invokes.RemoveAll(e => e.mb.m_destroyed);
        }

        internal static void RequestLevel(string name) => s_pendingLevel = name;
    }
}
