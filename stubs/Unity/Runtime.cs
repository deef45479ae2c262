/*
 * Stand-in for Unity's runtime services: physics (Collider, Rigidbody, Physics, Collision), Input
 * set by the host, Time, Application, Cursor, PlayerPrefs kept in memory, Debug writing to
 * standard error, and plain-state audio, particles, animation, camera, canvas and gizmos.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every collider here is a box of the given size, turned with its object; Unity's Collider
    /// base class has no size, and its shape comes from the subclass.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;

        // The world box around the box turned with the object.
        public Bounds bounds
        {
            get
            {
                Vector3 extents = Vector3.zero;
                foreach (Vector3 half in HalfAxes())
                {
                    extents += new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                }
                return new Bounds(transform.position, extents * 2);
            }
        }

        // The box's half edges in the world: its size scaled by lossyScale, turned with the object.
        private Vector3[] HalfAxes()
        {
            Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion turn = transform.rotation;
            return new[] { turn * new Vector3(half.x, 0, 0), turn * new Vector3(0, half.y, 0), turn * new Vector3(0, 0, half.z) };
        }

        // Separating-axis test of the two turned boxes: the face normals of each and their edges' crosses.
        internal bool Overlaps(Collider other)
        {
            Vector3[] mine = HalfAxes();
            Vector3[] theirs = other.HalfAxes();
            Vector3[] all = mine.Concat(theirs).ToArray();
            Vector3 between = other.transform.position - transform.position;
            return all.Concat(mine.SelectMany(a => theirs.Select(b => Vector3.Cross(a, b))))
                .All(axis => Math.Abs(Vector3.Dot(between, axis)) <= all.Sum(half => Math.Abs(Vector3.Dot(half, axis))));
        }
    }

    public class Collision
    {
        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public Collider collider { get; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public enum ForceMode
    {
        Force,
        Acceleration
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyInterpolation interpolation;

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // There is no mass and the mode is ignored, so velocity changes at once by force times
            // fixedDeltaTime, whereas Unity divides by mass in Force mode and applies the change
            // at the next physics step.
            velocity += force * Time.fixedDeltaTime;
        }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => Vector3.Distance(c.bounds.ClosestPoint(position), position) <= radius).ToArray();
        }

        // Moves every rigidbody by its velocity, then tells the colliders that newly touch or part.
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    // Any two colliders on different objects can touch here, with or without a
                    // Rigidbody, and bodies pass through each other; Unity needs a Rigidbody in
                    // the pair and resolves solid contacts.
                    if (colliders[i].gameObject != colliders[j].gameObject && colliders[i].Overlaps(colliders[j]))
                    {
                        touching.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach (var (a, b) in touching.Where(p => !contacts.Contains(p)))
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Tell(a, "OnTriggerEnter", b);
                    Tell(b, "OnTriggerEnter", a);
                }
                else
                {
                    Tell(a, "OnCollisionEnter", new Collision(b));
                    Tell(b, "OnCollisionEnter", new Collision(a));
                }
            }
            // Only trigger pairs are told when they part: unlike Unity, no OnCollisionExit is
            // sent, and no Stay message of either kind.
            foreach (var (a, b) in contacts.Where(p => !touching.Contains(p)).ToArray())
            {
                if ((a.isTrigger || b.isTrigger) && a && b)
                {
                    Tell(a, "OnTriggerExit", b);
                    Tell(b, "OnTriggerExit", a);
                }
            }
            contacts.Clear();
            contacts.UnionWith(touching);
        }

        private static void Tell(Collider target, string message, object argument)
        {
            foreach (MonoBehaviour b in target.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                // Disabled behaviours are skipped here, while Unity also sends collision and
                // trigger messages to disabled MonoBehaviours.
                if (b.enabled)
                {
                    Engine.Send(b, message, argument);
                }
            }
        }
    }

    public enum KeyCode
    {
        None,
        Return,
        Escape,
        Space,
        A,
        D,
        E,
        F,
        Q,
        R,
        S,
        W,
        Z
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    // Input as the host sets it: keys, mouse buttons and position, axes and touches.
    public static class Input
    {
        private static readonly Dictionary<object, int> held = new Dictionary<object, int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static void SetKey(object keyOrMouseButton, bool down)
        {
            if (!down)
            {
                held.Remove(keyOrMouseButton);
            }
            else if (!held.ContainsKey(keyOrMouseButton))
            {
                held[keyOrMouseButton] = Time.frameCount;
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static bool GetKey(KeyCode key) { return held.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { return held.TryGetValue(key, out int frame) && frame == Time.frameCount; }
        public static bool GetMouseButton(int button) { return held.ContainsKey(button); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 seconds a frame, where Unity's deltaTime is the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        LinuxPlayer,
        Android
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Does nothing, since values live only in memory for this process; Unity's Save writes
        /// them to disk.
        /// </summary>
        public static void Save() { }

        // For the host's `show PlayerPrefs.Key`.
        public static object Get(string key) { return values.TryGetValue(key, out object v) ? v : null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public enum AudioType
    {
        MPEG
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public class Animation : Behaviour
    {
        public void CrossFade(string animation) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }
}
