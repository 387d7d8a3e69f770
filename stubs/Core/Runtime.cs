// Stand-in for the Unity engine (not Unity's code): MonoBehaviour, coroutines, Time, Debug, Application, Resources,
// scenes, events and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        internal static double timeD, unscaledD;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        // stderr, so that stdout stays the screen print.
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// Reads the folder from the UNITY_PERSISTENT_DATA_PATH environment variable and creates it
        /// on every read, whereas Unity builds the path from the company and product names.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvmeniaSurvival");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void Quit()
        {
            if (Host.QuitRequested) return;
            Host.QuitRequested = true;
            foreach (GameObject g in Host.Objects) if (g.activeInHierarchy) Host.Send(g, "OnApplicationQuit", null);
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => Host.resources.TryGetValue(path, out Object o) && o != null ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        // Builtin assets are plain new instances carrying the asked name.
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            T o = (T)Host.Create(typeof(T));
            o.name = path;
            return o;
        }
    }

    /// <summary>
    /// The header text is dropped here, unlike Unity, which keeps it in the attribute's header
    /// field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// Both bounds are dropped here, unlike Unity, which keeps them in the min and max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // Deferred to the end of the frame, as Unity does.
        public static void LoadScene(string sceneName) => Host.RequestScene(Host.SceneIndex(sceneName));
        public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { name = Host.ActiveSceneName, buildIndex = Host.activeScene };
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
}
