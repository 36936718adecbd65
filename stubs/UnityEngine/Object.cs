// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and the script attributes), written for this game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Marks engine bookkeeping fields that Instantiate must not copy.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoCloneAttribute : Attribute { }

    /// <summary>
    /// Object gives every instance an id and a destroyed flag, and these make a destroyed object
    /// compare equal to null and convert to false. GameObject owns a component list headed by its
    /// Transform, and Transform holds the parent-child tree and the local position, rotation and
    /// scale. Lifetime, cloning, lookup and activation changes go through Engine.
    /// </summary>
    public class Object
    {
        [NoClone] internal int m_id;
        [NoClone] internal bool m_destroyed;
        [NoClone] string m_name;

        public Object()
        {
            m_id = ++Engine.s_nextId;
            if (!(this is GameObject) && !(this is Component)) Engine.RegisterAsset(this);
        }

        public virtual string name { get => m_name ?? ""; set => m_name = value; }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && !Alive(this));
        public override int GetHashCode() => m_id;
        public override string ToString() => m_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        /// <summary>Copy used by Instantiate for objects that are not GameObjects or components.</summary>
        internal virtual Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            c.m_id = ++Engine.s_nextId;
            c.m_destroyed = false;
            Engine.RegisterAsset(c);
            return c;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.ScheduleDestroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (Alive(go)) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

        public static Object FindObjectOfType(Type type) { var a = Engine.FindObjects(type, true); return a.Length > 0 ? a[0] : null; }
        public static Object[] FindObjectsOfType(Type type) => Engine.FindObjects(type, false);
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object { var a = FindObjectsOfType(typeof(T)); var r = new T[a.Length]; for (int i = 0; i < a.Length; i++) r[i] = (T)a[i]; return r; }
    }

    public sealed class GameObject : Object
    {
        [NoClone] internal List<Component> m_components = new List<Component>();
        [NoClone] internal Transform m_transform;
        [NoClone] internal bool m_active = true;
        [NoClone] internal bool m_template;   // a Resources prefab: not in the scene, gets no messages
        [NoClone] internal bool m_building;   // being cloned: gets no messages yet
        [NoClone] internal bool m_dontDestroy;
        string m_tag = "Untagged";
        int m_layer;
        bool m_isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null) foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool template)
        {
            base.name = name;
            m_template = template;
            m_transform = new Transform();
            m_transform.m_go = this;
            m_components.Add(m_transform);
            Engine.RegisterGameObject(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        public int layer { get => m_layer; set => m_layer = value; }
        public bool isStatic { get => m_isStatic; set => m_isStatic = value; }

        /// <summary>The object's own active flag (the old API's meaning).</summary>
        public bool active { get => m_active; set => SetActive(value); }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_go.m_active) return false;
                return true;
            }
        }
        public void SetActive(bool value)
        {
            if (m_destroyed) return;
            m_active = value;
            Engine.Refresh(this);
        }
        public void SetActiveRecursively(bool state)
        {
            if (m_destroyed) return;
            SetFlagRecursive(m_transform, state);
            Engine.Refresh(this);
        }
        static void SetFlagRecursive(Transform t, bool state)
        {
            t.m_go.m_active = state;
            foreach (var c in t.m_children.ToArray()) SetFlagRecursive(c, state);
        }

        /// <summary>In the scene, not destroyed, not being built, and it and its parents active.</summary>
        internal bool Live => !m_destroyed && !m_template && !m_building && activeInHierarchy;

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(string className)
        {
            var t = Engine.FindType(className);
            if (t == null || !typeof(Component).IsAssignableFrom(t))
            {
                Debug.LogError("AddComponent: no component type named '" + className + "'");
                return null;
            }
            return AddComponent(t);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponentInChildren(Type type)
        {
            var l = new List<Component>();
            Collect(m_transform, type, false, l, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(m_transform, type, includeInactive, l, false);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var a = GetComponentsInChildren(typeof(T), includeInactive);
            var r = new T[a.Length];
            for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i];
            return r;
        }

        // Depth first; objects whose own active flag is off are skipped (the old API's rule).
        static bool Collect(Transform t, Type type, bool includeInactive, List<Component> l, bool firstOnly)
        {
            if (includeInactive || t.m_go.m_active)
                foreach (var c in t.m_go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) { l.Add(c); if (firstOnly) return true; }
            foreach (var ch in t.m_children)
                if (Collect(ch, type, includeInactive, l, firstOnly) && firstOnly) return true;
            return false;
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public AudioSource audio => GetComponent<AudioSource>();

        public static GameObject Find(string name) => Engine.FindGameObject(name);
    }

    public class Component : Object
    {
        [NoClone] internal GameObject m_go;
        [NoClone] internal bool m_awoken;

        public GameObject gameObject => m_go;
        public Transform transform => m_go?.m_transform;
        public override string name { get => m_go != null ? m_go.name : base.name; set { if (m_go != null) m_go.name = value; else base.name = value; } }
        public string tag { get => m_go?.tag; set { if (m_go != null) m_go.tag = value; } }
        /// <summary>Old API: the GameObject's own active flag.</summary>
        public bool active { get => m_go != null && m_go.active; set { if (m_go != null) m_go.active = value; } }

        public T GetComponent<T>() => m_go == null ? default : m_go.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_go == null ? default : m_go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_go?.GetComponentsInChildren<T>();

        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Collider collider => GetComponent<Collider>();
        public Camera camera => GetComponent<Camera>();

        /// <summary>Engine-side Awake of built-in components (e.g. AudioSource.playOnAwake).</summary>
        internal virtual void EngineAwake() { }
        /// <summary>Engine-side cleanup when the component is destroyed.</summary>
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; if (m_go != null) Engine.SyncEnabled(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NoClone] internal bool m_started;

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);


        /// <summary>Writes nowhere: nothing reads the game's log.</summary>
        public static void print(object message) { }
    }

    public class Transform : Component, IEnumerable
    {
        [NoClone] internal Vector3 m_localPosition;
        [NoClone] internal Quaternion m_localRotation = Quaternion.identity;
        [NoClone] internal Vector3 m_localScale = Vector3.one;
        [NoClone] internal Transform m_parent;
        [NoClone] internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value.normalized; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        Vector3 LocalToParent(Vector3 p) => m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
        Vector3 ParentToLocal(Vector3 p)
        {
            var v = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 TransformPoint(Vector3 p) { var v = LocalToParent(p); return m_parent == null ? v : m_parent.TransformPoint(v); }
        public Vector3 InverseTransformPoint(Vector3 p) => ParentToLocal(m_parent == null ? p : m_parent.InverseTransformPoint(p));
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            for (var t = p; t != null; t = t.m_parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                if (p != null) { var ps = p.lossyScale; m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z)); }
                else m_localScale = scale;
            }
            if (m_go != null) Engine.Refresh(m_go);
        }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    }


    /// <summary>
    /// This attribute takes only one type, unlike Unity's, which also has constructors for two and
    /// three required types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
