// Stand-in for the Unity engine, not Unity itself: the frame loop the host drives, and the engine's
// static services (Resources, Time, Input, Debug).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: it registers assets and runs frames.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pending = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Reset()
        {
            // The old scene unloads: its objects are destroyed.
            objects.Where(o => o.transform.parent == null).ToList().ForEach(Remove);
            objects.Clear();
            pending.Clear();
            invokes.Clear();
            assets.Clear();
            Physics.touching.Clear();
            Input.Reset();
            Time.time = 0;
        }

        // An asset (a prefab) leaves the scene: it is never updated, only loaded and cloned.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject prefab)
            {
                Leave(prefab);
            }
        }

        static void Leave(GameObject gameObject)
        {
            objects.Remove(gameObject);
            foreach (Transform child in gameObject.transform)
            {
                Leave(child.gameObject);
            }
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Physics.Step();
            List<Behaviour> live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToList();
            foreach (Behaviour b in live.Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Behaviour b in live.Where(b => b.enabled && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (Behaviour b in live)
            {
                if (b.enabled && !b.destroyed)
                {
                    Call(b, "Update");
                }
            }
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                Call(due.target, due.method);
            }
            Flush();
            Input.EndFrame();
        }

        // Carries out the pending Destroy calls, as the end of a frame does.
        public static void Flush()
        {
            foreach (Object obj in pending.ToList())
            {
                if (obj is GameObject gameObject)
                {
                    gameObject.transform.Attach(null);
                    Remove(gameObject);
                }
                else if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                    Unload(component);
                }
            }
            pending.Clear();
        }

        static void Remove(GameObject gameObject)
        {
            objects.Remove(gameObject);
            gameObject.destroyed = true;
            gameObject.components.ForEach(Unload);
            foreach (Transform child in gameObject.transform)
            {
                Remove(child.gameObject);
            }
        }

        // A behaviour that woke hears OnDestroy when it is destroyed.
        static void Unload(Component component)
        {
            component.destroyed = true;
            if (component is Behaviour behaviour && behaviour.awoken)
            {
                Call(behaviour, "OnDestroy");
            }
        }

        internal static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length)
                ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Resources
    {
        // Registered assets, else a TextAsset read from the Resources folder beside the program.
        public static T Load<T>(string path) where T : Object
        {
            if (Host.assets.TryGetValue(path, out Object asset))
            {
                return asset as T;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            // Unity's Resources.Load reads any asset type built from a Resources folder. This stub
            // returns registered assets, or else only a TextAsset read from a .json file beside
            // the program, and null for every other unregistered path.
            return typeof(T) == typeof(TextAsset) && File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } as T : null;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
    }

    /// <summary>
    /// Only five keys exist here, whereas Unity's KeyCode names every key and button.
    /// </summary>
    public enum KeyCode
    {
        K,
        L,
        LeftShift,
        Mouse0,
        Mouse1
    }

    /// <summary>
    /// Keys, mouse buttons (Mouse0, Mouse1) and buttons (Jump) by name, as the host sets them.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>(), taps = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// The mouse position is always zero here, unlike Unity, where it gives the pointer's pixel
        /// position.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        /// <summary>
        /// An unknown axis gives 0 here, whereas Unity throws for an axis not set up in the Input
        /// Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        /// <summary>
        /// An unknown button name just gives false here, whereas Unity throws for a button not set
        /// up in the Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetMouseButton(int button) => held.Contains("Mouse" + button);
        public static bool GetMouseButtonDown(int button) => down.Contains("Mouse" + button);
        public static bool GetMouseButtonUp(int button) => up.Contains("Mouse" + button);

        // Down for one frame, released after it.
        public static void Press(string key)
        {
            Hold(key);
            taps.Add(key);
        }

        public static void Hold(string key)
        {
            if (held.Add(key))
            {
                down.Add(key);
            }
        }

        public static void Release(string key)
        {
            if (held.Remove(key))
            {
                up.Add(key);
            }
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            taps.ToList().ForEach(Release);
            taps.Clear();
        }

        internal static void Reset()
        {
            foreach (HashSet<string> keys in new[] { held, down, up, taps })
            {
                keys.Clear();
            }
            axes.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Both draw calls do nothing here. In Unity they draw lines in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}
