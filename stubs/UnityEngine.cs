// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): only the
// members that src/ calls, doing the work the game relies on. Children follow their parent's position,
// and their angles add to the parent's; there is no full rotation, rendering or physics simulation.
// Sounds, animation states and scene loads print a line each. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;
        public override string ToString() => name;

        /// <summary>
        /// Everything happens in this call: the flag, removal from Engine.objects or from the
        /// owner's component list, and destruction of the children. Unity instead waits until after
        /// the current frame's updates, so here the bool conversion turns false at once.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is Component c)
                c.gameObject.components.Remove(c);
            if (o is GameObject g)
            {
                Engine.objects.Remove(g);
                g.components.ForEach(k => k.destroyed = true);
                g.transform.children.ToList().ForEach(t => Destroy(t.gameObject));
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag; unlike Unity, no OnEnable or OnDisable runs on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Creates the component and runs its Awake at once, as Unity does.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>() where T : Component => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
                received |= Engine.Call(c, methodName, value);
            if (!received)
                Debug.Log("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localEulerAngles, localScale = new Vector3(1, 1, 1);
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            // Keeps localPosition, so a reparented object's world position moves with its new
            // parent, unlike Unity's parent setter, which keeps the world position and changes the
            // local one.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>A child's local position counts in its parent's scale, as in Unity.</summary>
        public Vector3 position
        {
            get => parent ? parent.position + Vector3.Scale(parent.lossyScale, localPosition) : localPosition;
            set => localPosition = parent ? Vector3.Scale(value - parent.position, parent.lossyScale.Inverse()) : value;
        }

        public Vector3 lossyScale => parent ? Vector3.Scale(parent.lossyScale, localScale) : localScale;

        public Vector3 eulerAngles => parent ? parent.eulerAngles + localEulerAngles : localEulerAngles;

        /// <summary>Pitch (x) turns the view down, yaw (y) turns it right, as in Unity.</summary>
        public Vector3 forward
        {
            get
            {
                double pitch = eulerAngles.x * Math.PI / 180, yaw = eulerAngles.y * Math.PI / 180;
                return new Vector3((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Rotate(Vector3 eulers) => localEulerAngles += eulers;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it runs no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Begin(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => Engine.Begin(this, (IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null), methodName);

        /// <summary>Stops only the coroutines started by this name, as in Unity.</summary>
        public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);
    }

    public class Coroutine
    {
        internal string name;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        /// <summary>
        /// Fixed at true; Unity's stays false until the scene has finished loading.
        /// </summary>
        public bool isDone => true;
    }

    public class ScriptableObject : Object { }
    public class AudioClip : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public readonly HashSet<string> keywords = new HashSet<string>();
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void SetColor(string property, Color color) => colors[property] = color;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);

        /// <summary>The ray from the camera along its view; the stand-in casts through the centre only.</summary>
        public Ray ViewportPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
    }

    public class Light : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Animator : Behaviour
    {
        public bool applyRootMotion = true;
        public string state;

        public void Play(string stateName)
        {
            state = stateName;
            Debug.Log("anim " + name + " " + stateName);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool bypassReverbZones, isPlaying;

        public void Play()
        {
            isPlaying = true;
            Debug.Log("sound " + name + " " + clip);
        }

        public void Stop()
        {
            if (isPlaying)
                Debug.Log("stop " + name);
            isPlaying = false;
        }
    }

    public enum AudioReverbPreset { Generic, Hallway, StoneCorridor }

    public class AudioReverbZone : Behaviour
    {
        public AudioReverbPreset reverbPreset;
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
    }

    public class CharacterController : Collider
    {
        public float height = 2;
    }

    /// <summary>An axis-aligned box of the given size centred on its object's position.</summary>
    public class BoxCollider : Collider
    {
        /// <summary>
        /// Used as is, with no centre offset and no multiplying by the transform's scale, unlike
        /// Unity's BoxCollider, whose world size follows lossyScale.
        /// </summary>
        public Vector3 size = new Vector3(1, 1, 1);

        internal float? Hit(Ray ray)
        {
            float near = 0, far = float.MaxValue;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i] - transform.position[i], d = ray.direction[i], h = size[i] / 2;
                inside &= Math.Abs(o) <= h;
                if (Math.Abs(d) < 1e-6f)
                {
                    if (Math.Abs(o) > h)
                        return null;
                    continue;
                }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return inside || near > far ? null : near;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Transform transform;
        public float distance;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        /// <summary>Every layer but 2, Ignore Raycast, where the scenes keep their trigger volumes.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(new Ray(origin, direction), out _, maxDistance, DefaultRaycastLayers);

        /// <summary>The nearest box on an active object in the mask's layers; a box holding the origin is not hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (BoxCollider box in Engine.objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0).SelectMany(o => o.components.OfType<BoxCollider>()))
            {
                float? d = box.enabled ? box.Hit(ray) : null;
                if (d <= maxDistance && (hitInfo.transform == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { transform = box.transform, distance = d.Value };
            }
            return hitInfo.transform != null;
        }
    }

    public enum KeyCode { None, Space, Escape, F, LeftControl, Mouse0, JoystickButton1, JoystickButton3, Joystick1Button1, Joystick1Button4 }

    /// <summary>A key or click counts for the one frame after the host presses it.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Time
    {
        public static float deltaTime => Engine.Step;
        public static float time => (float)Engine.clock;
    }

    public static class Mathf
    {
        /// <summary>Rounds half to even, as Unity's does.</summary>
        public static float Round(float f) => (float)Math.Round(f);
    }

    public static class Random
    {
        static System.Random source = new System.Random();
        public static void InitState(int seed) => source = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => source.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 up => new Vector3(0, 1, 0);
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : new Vector3();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        /// <summary>Equal when closer than 1e-5, as in Unity.</summary>
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal Vector3 Inverse() => new Vector3(1 / x, 1 / y, 1 / z);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta ? target : current + d / m * maxDistanceDelta;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        /// <summary>
        /// Does not clamp t, unlike Unity's Color.Lerp, which limits it to 0 to 1, so here a t
        /// above 1 goes past b.
        /// </summary>
        public static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        public override string ToString() => FormattableString.Invariant($"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})");
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The build indices asked for, in order; a run stays in its one scene.</summary>
        public static readonly List<int> loads = new List<int>();

        public static void LoadScene(int sceneBuildIndex)
        {
            loads.Add(sceneBuildIndex);
            Debug.Log("load scene " + sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return new AsyncOperation();
        }
    }
}
