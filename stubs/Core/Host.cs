// Stand-in for the Unity engine (not Unity's code): the host side: frame loop, lifecycle messages, coroutines,
// Invoke, Destroy, Instantiate, scenes and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Runs a frame loop over every registered GameObject and Behaviour. Each Frame advances Time,
    /// calls Start once, steps physics and sends Update. It then resumes coroutines, fires due
    /// Invokes, steps Animators, sends LateUpdate and OnGUI, and finally carries out queued
    /// destroys and any requested scene load. Messages are found by name through reflection and
    /// cached per type. Instantiate deep-copies objects by the field rules in CopyFields.
    /// </summary>
    public static class Host
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static int activeScene = -1;
        static int pendingScene = -1;
        // Slack for float sums of frame steps (3 x 1/30 s must reach 0.1 s).
        const double Eps = 1e-5;

        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> Objects => gameObjects.FindAll(g => !g.destroyed);
        internal static string ActiveSceneName => activeScene >= 0 ? scenes[activeScene].name : "";

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        public static void LoadScene(string name)
        {
            int i = SceneIndex(name);
            if (i < 0) throw new ArgumentException("Scene not registered: " + name);
            Load(i);
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);

        internal static void RequestScene(int index)
        {
            if (index < 0 || index >= scenes.Count) Debug.LogError("Scene can't be loaded: " + index);
            else pendingScene = index;
        }

        static void Load(int index)
        {
            pendingScene = -1;
            foreach (GameObject g in gameObjects.ToArray())
                if (g.transform.parent == null) DestroyNow(g);
            Compact();
            activeScene = index;
            // Each scene brings its own lighting settings.
            RenderSettings.Reset();
            scenes[index].build();
        }

        public static void Reset()
        {
            foreach (GameObject g in gameObjects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
            gameObjects.Clear();
            behaviours.Clear();
            destroys.Clear();
            routines.Clear();
            invokes.Clear();
            scenes.Clear();
            resources.Clear();
            activeScene = pendingScene = -1;
            QuitRequested = false;
            Time.timeD = Time.unscaledD = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            InputState.Reset();
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.timeD += Time.deltaTime;
            Time.unscaledD += dt;
            Time.frameCount++;
            InputState.BeginFrame();
            for (int i = 0; i < behaviours.Count; i++) Begin(behaviours[i]);
            // Physics steps once per frame by the scaled frame time, and no FixedUpdate message is
            // sent; Unity runs physics and FixedUpdate on a fixed timestep, zero or more times per
            // frame.
            Physics.Step(Time.deltaTime);
            Pass("Update");
            RunRoutines();
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.timeD + Eps) continue;
                invokes.Remove(inv);
                if (!inv.mb.destroyed) Call(inv.mb, inv.method, null);
            }
            Animator.StepAll(Time.deltaTime);
            Pass("LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per frame here, whereas Unity calls it several times a frame,
            // once per GUI event such as layout and repaint.
            Pass("OnGUI");
            for (int guard = 0; guard < 100; guard++)
            {
                var due = destroys.FindAll(d => d.due <= Time.timeD + Eps);
                if (due.Count == 0) break;
                destroys.RemoveAll(d => d.due <= Time.timeD + Eps);
                foreach (var d in due) DestroyNow(d.obj);
            }
            Compact();
            if (pendingScene >= 0) Load(pendingScene);
            InputState.EndFrame();
        }

        static void Compact()
        {
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(r => r.done);
        }

        static void Pass(string method)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                Begin(b);
                if (b.live && !b.destroyed) Call(b, method, null);
            }
        }

        // Start once, before the first Update/LateUpdate/OnGUI of an enabled behaviour.
        static void Begin(Behaviour b)
        {
            if (b.started || !b.live || b.destroyed) return;
            b.started = true;
            if (Call(b, "Start", null, out object r) && r is IEnumerator e && b is MonoBehaviour mb) StartRoutine(mb, e);
        }

        internal static void Register(GameObject g) => gameObjects.Add(g);
        internal static void Register(Component c) { if (c is Behaviour b) behaviours.Add(b); }

        internal static object Create(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException("Can't create an abstract type: " + type.Name);
            // Assets without a parameterless constructor are copied from a blank instance.
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null)
                return RuntimeHelpers.GetUninitializedObject(type);
            return Activator.CreateInstance(type, true);
        }

        // Brings Awake/OnEnable/OnDisable up to date with enabled and activeInHierarchy.
        internal static void Refresh(Behaviour b)
        {
            if (b.destroyed || b.gameObject == null) return;
            if (!b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake", null);
            }
            bool act = !b.destroyed && b.gameObject.activeInHierarchy;
            bool live = act && b.enabled && b.awoken;
            if (live == b.live) return;
            b.live = live;
            if (!act && b is MonoBehaviour mb) StopRoutines(mb);
            Call(b, live ? "OnEnable" : "OnDisable", null);
        }

        internal static void RefreshTree(Transform t)
        {
            foreach (Component c in t.gameObject.components.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (Transform child in t.children.ToArray()) RefreshTree(child);
        }

        // ---- messages ----

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo[] found)) return found;
            MethodInfo none = null, one = null;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && none == null) none = m;
                    else if (n == 1 && one == null) one = m;
                }
            return methods[(type, name)] = new[] { none, one };
        }

        internal static bool Call(object target, string method, object arg) => Call(target, method, arg, out _);

        // Calls a method by name (any visibility, 0 or 1 parameter); exceptions are logged as Unity does.
        internal static bool Call(object target, string method, object arg, out object result)
        {
            result = null;
            MethodInfo[] ms = Methods(target.GetType(), method);
            MethodInfo m = arg != null ? ms[1] ?? ms[0] : ms[0];
            if (m == null) return false;
            object[] args = null;
            if (m == ms[1])
            {
                if (!m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) return false;
                args = new[] { arg };
            }
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException ?? e);
            }
            return true;
        }

        internal static bool Send(GameObject go, string method, object arg)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) any |= Call(c, method, arg);
            return any;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) => invokes.Add((mb, method, Time.timeD + time));

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            routines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopRoutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in routines) if (co.owner == (object)mb) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    // Whoever waits on this coroutine goes on at once, as in Unity.
                    foreach (Coroutine o in routines.ToArray()) if (o.wait == co && !o.done) Advance(o);
                    return;
                }
                object yielded = e.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = yielded;
                co.frame = Time.frameCount;
                if (yielded is WaitForSeconds w) co.until = Time.timeD + w.seconds;
                return;
            }
        }

        static void RunRoutines()
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (co.frame == Time.frameCount) continue;
                // Any other yielded value, such as null or a WaitForEndOfFrame, resumes in the
                // next frame's pass after Update; Unity resumes WaitForEndOfFrame at the end of
                // the same frame.
                bool ready = co.wait switch
                {
                    WaitForSeconds _ => Time.timeD + Eps >= co.until,
                    Coroutine inner => inner.done,
                    _ => true
                };
                if (ready) Advance(co);
            }
            routines.RemoveAll(r => r.done);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj != null) destroys.Add((obj, Time.timeD + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(g.transform, tree);
                foreach (GameObject x in tree)
                    foreach (Component c in x.components.ToArray())
                        if (c is Behaviour b && b.live) { b.live = false; Call(b, "OnDisable", null); }
                foreach (GameObject x in tree)
                    foreach (Component c in x.components.ToArray())
                        if (c is Behaviour b && b.awoken) Call(b, "OnDestroy", null);
                g.transform.parentT?.children.Remove(g.transform);
                g.transform.parentT = null;
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components) Gone(c);
                    x.destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    if (b.live) { b.live = false; Call(b, "OnDisable", null); }
                    if (b.awoken) Call(b, "OnDestroy", null);
                }
                c.gameObject?.components.Remove(c);
                Gone(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) StopRoutines(mb);
            invokes.RemoveAll(i => i.mb == (object)c);
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children) Collect(child, list);
        }

        // ---- find ----

        internal static IEnumerable<Object> FindAll(Type type)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                GameObject g = gameObjects[i];
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3 pos, Quaternion rot, bool setPose = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Transform src = original is Component oc ? oc.transform : ((GameObject)original).transform;
            GameObject root = CloneTree(src, map);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.parentT = parent;
                parent.children.Add(rt);
            }
            if (setPose)
            {
                rt.position = pos;
                rt.rotation = rot;
            }
            else if (parent == null || worldStays)
            {
                rt.position = src.position;
                rt.rotation = src.rotation;
            }
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
            RefreshTree(rt);
            return (Object)map[original];
        }

        static GameObject CloneTree(Transform t, Dictionary<object, object> map)
        {
            GameObject s = t.gameObject;
            GameObject g = new GameObject(s.name, true) { tag = s.tag, layer = s.layer };
            g.SetActiveRaw(s.activeSelf);
            Transform nt = (Transform)Create(t.GetType());
            g.Attach(nt);
            nt.localPosition = t.localPosition;
            nt.localRotation = t.localRotation;
            nt.localScale = t.localScale;
            map[s] = g;
            map[t] = nt;
            foreach (Component c in s.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = (Component)Create(c.GetType());
                g.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in t.children)
            {
                Transform ct = CloneTree(child, map).transform;
                ct.parentT = nt;
                nt.children.Add(ct);
            }
            return g;
        }

        static readonly object Skip = new object();

        // Unity's serialization rules: engine types copy every field, scripts their public and [SerializeField] ones;
        // lists, arrays and [Serializable] classes are deep-copied; references into the clone are remapped.
        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    object v = CopyValue(f.GetValue(from), f.FieldType, map, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
            }
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type)) return v != null && map.TryGetValue(v, out object m) ? m : v;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return v;
            if (typeof(UnityEvent).IsAssignableFrom(type)) return v == null ? null : Create(v.GetType()); // runtime listeners stay behind
            if (depth > 10 || typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsPointer) return Skip;
            if (type.IsArray)
            {
                if (v == null) return null;
                Array a = (Array)v, n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), type.GetElementType(), map, depth + 1);
                    if (e == Skip) return Skip;
                    n.SetValue(e, i);
                }
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v == null) return null;
                IList l = (IList)Activator.CreateInstance(type);
                Type et = type.GetGenericArguments()[0];
                foreach (object x in (IList)v)
                {
                    object e = CopyValue(x, et, map, depth + 1);
                    if (e == Skip) return Skip;
                    l.Add(e);
                }
                return l;
            }
            if (type.IsValueType && (type.Assembly == typeof(Object).Assembly || !type.IsDefined(typeof(SerializableAttribute), false))) return v;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || type.IsGenericType || type.Assembly == typeof(object).Assembly)
                return Skip;
            if (v == null) return null;
            object copy = Create(v.GetType());
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
