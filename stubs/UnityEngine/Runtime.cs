// Stand-in for the Unity engine: the frame driver, time, input, camera, 2D physics, resources and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The running scene: every root object that is not a prefab.</summary>
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();

        internal static IEnumerable<GameObject> All(GameObject g) =>
            new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => All(t.gameObject)));

        /// <summary>Objects that run: in the scene and active in the hierarchy; with includeInactive, the inactive ones too.</summary>
        internal static List<GameObject> Live(bool includeInactive = false) => objects.ToArray().Where(g => !g.isPrefab && g.transform.parent == null)
            .SelectMany(All).Where(g => (includeInactive || g.activeInHierarchy) && !g.destroyed).ToList();
    }

    /// <summary>The host's part of the engine: runs frames and clears the scene.</summary>
    public static class Engine
    {
        public static void Reset()
        {
            Scene.objects.Clear();
            Scene.toDestroy.Clear();
            Time.time = 0;
            Input.Clear();
        }

        /// <summary>One frame of the given length: OnMouseDown, Start, FixedUpdate, Update, coroutines, LateUpdate, destroys.</summary>
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            if (Input.GetMouseButtonDown(0) && Camera.main != null)
            {
                Collider2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider;
                if (hit != null) hit.gameObject.SendMessage("OnMouseDown");
            }
            Run(b => { b.started = true; b.Call("Start"); }, b => !b.started);
            // FixedUpdate runs exactly once per frame here, whatever the frame's length, while
            // Unity runs it on a fixed timestep, so it may run zero or several times in one frame.
            Run(b => b.Call("FixedUpdate"));
            Run(b => b.Call("Update"));
            Run(b =>
            {
                foreach (Coroutine co in b.coroutines.ToArray())
                    if (co.resumeAt <= Time.time + 1e-4f && co.frame != Time.frameCount && b.coroutines.Contains(co) && !MonoBehaviour.Step(co)) b.coroutines.Remove(co);
            }, b => true, false);
            Run(b => b.Call("LateUpdate"));
            foreach (Object o in Scene.toDestroy.Distinct().ToArray()) Remove(o);
            Scene.toDestroy.Clear();
            Input.Clear();
        }

        static void Run(Action<MonoBehaviour> act, Func<MonoBehaviour, bool> when = null, bool enabledOnly = true)
        {
            foreach (MonoBehaviour b in Scene.Live().SelectMany(g => g.GetComponents<MonoBehaviour>()))
                if (!b.destroyed && b.gameObject.activeInHierarchy && (b.enabled || !enabledOnly) && (when ?? (x => x.started))(b))
                    act(b);
        }

        static void Remove(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                if (g.running) g.Activate(false);
                foreach (GameObject part in Scene.All(g))
                {
                    foreach (Behaviour b in part.GetComponents<Behaviour>()) if (b.awake) b.Call("OnDestroy");
                    foreach (Component c in part.components) c.destroyed = true;
                    part.destroyed = true;
                }
                g.transform.Detach();
                Scene.objects.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && b.awake)
                {
                    if (b.enabled && c.gameObject.running) b.Call("OnDisable");
                    b.Call("OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static int frameCount;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Screen position of the pointer, set by the host.</summary>
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only button 0 is modelled here, so any other button always reads false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Host: button 0 held or not from the next frame on.</summary>
        public static void SetMouseButton(bool pressed)
        {
            if (pressed != held) { down |= pressed; up |= !pressed; }
            held = pressed;
        }

        /// <summary>Host: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void Clear()
        {
            down = up = false;
            keysDown.Clear();
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The fixed screen size, in pixels.</summary>
        public const float ScreenWidth = 1920, ScreenHeight = 1080;
        public float orthographicSize = 5;

        /// <summary>
        /// This stub does not check the camera's enabled flag, while Unity's Camera.main takes the
        /// first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Scene.Live().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float UnitsPerPixel => 2 * orthographicSize / ScreenHeight;

        /// <summary>
        /// This stub ignores the camera's rotation and treats every camera as orthographic, so p.z
        /// is simply added to the camera's z. Unity's ScreenToWorldPoint follows the camera's
        /// rotation and, for a perspective camera, its field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - ScreenWidth / 2) * UnitsPerPixel, c.y + (p.y - ScreenHeight / 2) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + ScreenWidth / 2, (p.y - c.y) / UnitsPerPixel + ScreenHeight / 2, p.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal virtual Vector2 extent => Vector2.zero;

        /// <summary>The world box around the collider's corners, through the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3[] corners = new[] { new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, -1), new Vector2(1, 1) }
                    .Select(s => transform.TransformPoint(offset + new Vector2(s.x * extent.x / 2, s.y * extent.y / 2))).ToArray();
                Vector3 min = new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z));
                Vector3 max = new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z));
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 extent => size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    /// <summary>
    /// This Raycast ignores its direction and takes no distance or layer mask, so every call is a
    /// point test. Unity's Physics2D.Raycast casts along a non-zero direction.
    /// </summary>
    public static class Physics2D
    {
        /// <summary>With a zero direction, a point test: the collider nearest to the camera that holds the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = Scene.Live().SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && c.bounds.Contains(origin)).OrderBy(c => c.transform.position.z).FirstOrDefault()
        };
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
        /// <summary>Host: registers an asset under a path.</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;
    }

    public static class Application
    {
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "PuzzleBlocks");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
}
