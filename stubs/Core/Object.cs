// Stand-in for the Unity engine (not Unity's code): Object, GameObject, Component, Behaviour, ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Gives Object an identity and a null comparison that treats destroyed objects as null, and
    /// builds GameObject, Component and Behaviour on top of Host. Constructing a GameObject
    /// registers it and attaches a Transform as components[0]. AddComponent attaches the new
    /// component and runs its lifecycle through Host.Refresh. Changes to SetActive or enabled flow
    /// back through Host the same way.
    /// </summary>
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int id = ++nextId;
        string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        // Destroyed objects compare equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Host.QueueDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Host.QueueDestroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Host.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Host.Clone(original, null, true, position, rotation, true);

        public static T FindFirstObjectByType<T>() where T : Object
        {
            foreach (Object o in Host.FindAll(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Host.FindAll(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        [NonSerialized] internal bool awoken, live, started;

        public bool enabled
        {
            get => isEnabled;
            set { if (isEnabled == value) return; isEnabled = value; Host.Refresh(this); }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.Call(so, "Awake", null);
            Host.Call(so, "OnEnable", null);
            return so;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        bool activeSelfFlag = true;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity rejects tags that are not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.Register(this);
            Attach(new Transform());
            foreach (Type t in components) AddComponent(t);
        }

        // Builds a bare object for Instantiate: no Transform yet, no lifecycle.
        internal GameObject(string name, bool bare)
        {
            this.name = name;
            Host.Register(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Host.Register(c);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            Host.RefreshTree(transform);
        }

        // Internal flag set by Instantiate before the clone is wired.
        internal void SetActiveRaw(bool value) { activeSelfFlag = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (type == typeof(RectTransform) && !(transform is RectTransform))
            {
                ((RectTransform)Host.Create(type)).ReplaceOf(transform);
                return transform;
            }
            if (type == typeof(Transform)) return transform;
            Component c = (Component)Host.Create(type);
            Attach(c);
            if (c is Behaviour b) Host.Refresh(b);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children) Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>
        /// Only an exact name match is found; Unity also reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Host.Objects) if (g.name == name && g.activeInHierarchy) return g;
            return null;
        }

        /// <summary>
        /// No MeshFilter is added here, and every type other than Sphere, Capsule and Cylinder gets
        /// a BoxCollider, whereas Unity adds a MeshFilter and gives a Plane or Quad a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) g.AddComponent<SphereCollider>();
            else if (type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder) g.AddComponent<CapsuleCollider>();
            else g.AddComponent<BoxCollider>();
            return g;
        }
    }
}
