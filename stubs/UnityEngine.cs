// Stand-in for the Unity engine, which can't run here. It holds only the members that src/, stubs/
// and ejemplo/ call, with enough behaviour for the scripts to run: Engine is the host's side (the
// frame loop, scenes, input), and Engine.Log is the renderer's stand-in: at the end of each frame,
// one line on standard output for each thing that a player would see change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        public static TextWriter Output = Console.Out;
        static int frames;
        public static float time => frames * FrameTime;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static HashSet<KeyCode> released = new HashSet<KeyCode>();
        static HashSet<KeyCode> toRelease = new HashSet<KeyCode>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<GameObject> toDestroy = new List<GameObject>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<Object, string> seen = new Dictionary<Object, string>();
        static bool building;
        internal static string sceneToLoad, sceneLoading;

        public static void Reset()
        {
            objects.Clear(); builders.Clear(); started.Clear(); toDestroy.Clear(); touching.Clear(); seen.Clear();
            released.Clear(); toRelease.Clear();
            frames = 0;
            sceneToLoad = sceneLoading = null;
        }

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        /// Drops the scene's objects, but those kept by DontDestroyOnLoad, and builds the named one.
        public static void LoadScene(string name)
        {
            foreach (GameObject o in objects.Where(o => !Kept(o)).ToList()) Remove(o);
            building = true;
            builders[name]();
            Render();
            building = false;
            Log("escena", name);
        }

        static bool Kept(GameObject o) => o.kept || o.transform.parent != null && Kept(o.transform.parent.gameObject);

        /// Takes an object out of the scene so that it serves as a prefab for Instantiate.
        public static GameObject Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform.children) Prefab(child.gameObject);
            return prefab;
        }

        public static void Release(KeyCode key) => toRelease.Add(key);

        public static void ApplicationPause(bool pause)
        {
            foreach (Component c in Live<Component>()) Call(c, "OnApplicationPause", pause);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        public static void Frame()
        {
            frames++;
            released = toRelease;
            toRelease = new HashSet<KeyCode>();

            List<Collider> colliders = Live<Collider>().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in colliders)
                    if (other.gameObject != trigger.gameObject && trigger.Overlaps(other)) now.Add((trigger, other));
            foreach (var pair in now.Except(touching)) Touch(pair, "OnTriggerEnter");
            foreach (var pair in touching.Except(now))
                if (!pair.Item1.gameObject.destroyed && !pair.Item2.gameObject.destroyed) Touch(pair, "OnTriggerExit");
            touching = now;

            List<Component> fresh = Live<Component>().Where(c => !started.Contains(c)).ToList();
            foreach (Component c in fresh) Call(c, "Awake");
            // Start runs even for a disabled behaviour, unlike Unity, which waits until it is
            // enabled.
            foreach (Component c in fresh) { started.Add(c); Call(c, "Start"); }
            foreach (Component c in Live<Component>().Where(c => started.Contains(c) && !(c is Behaviour b && !b.enabled)).ToList()) Call(c, "Update");
            foreach (Component c in Live<Component>().ToList()) c.Tick(FrameTime);

            foreach (GameObject o in toDestroy.Distinct()) Remove(o);
            toDestroy.Clear();
            Render();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
            // An asynchronous load finishes at the end of the next frame.
            sceneToLoad ??= sceneLoading;
            sceneLoading = null;
        }

        /// What a frame shows: objects shown or hidden, and each component's look (a Text's text...).
        static void Render()
        {
            foreach (GameObject o in objects.ToList())
            {
                Show(o, o.Label, o.activeInHierarchy ? "se muestra" : "se oculta", o.activeInHierarchy);
                if (o.activeInHierarchy)
                    foreach (Component c in o.components) Show(c, o.name, c.Look(), true);
            }
        }

        static void Show(Object key, string name, string look, bool logNew)
        {
            if (look == null) return;
            if (seen.TryGetValue(key, out string before) ? before != look : logNew) Log(name, look);
            seen[key] = look;
        }

        static void Remove(GameObject o)
        {
            o.destroyed = true;
            objects.Remove(o);
            seen.Remove(o);
            foreach (Component c in o.components) { seen.Remove(c); started.Remove(c); }
            foreach (Transform child in o.transform.children) Remove(child.gameObject);
        }

        internal static void Destroy(GameObject o)
        {
            if (!o.destroyed && !toDestroy.Contains(o)) Log(o.Label, "destruido");
            toDestroy.Add(o);
        }

        static void Touch((Collider, Collider) pair, string message)
        {
            foreach (Component c in pair.Item1.gameObject.components.ToList()) Call(c, message, pair.Item2);
            foreach (Component c in pair.Item2.gameObject.components.ToList()) Call(c, message, pair.Item1);
        }

        internal static IEnumerable<T> Live<T>() where T : Component =>
            objects.Where(o => o.activeInHierarchy && !o.destroyed).SelectMany(o => o.components.OfType<T>());

        static void Call(Component c, string message, params object[] args)
        {
            if (!c.gameObject.activeInHierarchy || c.gameObject.destroyed) return;
            MethodInfo method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || method.GetParameters().Length != args.Length) return;
            try { method.Invoke(c, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// The renderer's stand-in: one line with the simulated time and the object's name.
        public static void Log(string name, string what)
        {
            if (!building) Output.WriteLine(FormattableString.Invariant($"{time,8:0.000} {name}: {what}"));
        }
    }

    /// <summary>
    /// Unlike Unity, there is no == overload, so a destroyed object still compares unequal to null.
    /// </summary>
    public class Object
    {
        public string name;

        public static void Destroy(GameObject obj) => Engine.Destroy(obj);

        public static void DontDestroyOnLoad(GameObject target) => target.kept = true;

        /// <summary>
        /// Results come in creation order here; Unity does not promise an order.
        /// </summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Component =>
            Engine.objects.Where(o => !o.destroyed && (includeInactive || o.activeInHierarchy))
                .SelectMany(o => o.components.OfType<T>()).ToArray();

        /// Copies a prefab's object, its children and their components; references inside the copy
        /// point to the copy.
        public static T Instantiate<T>(T original) where T : Object
        {
            // Unity calls the copy's Awake at once and copies only serialized fields. Here Awake
            // waits for the next frame, and every field, private ones too, is copied shallowly.
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = Copy(source, source.name + "(Clone)", map);
            foreach (Component c in map.Values.OfType<Component>())
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    if (f.GetValue(c) is Object[] array)
                    {
                        var copied = (Object[])array.Clone();
                        for (int i = 0; i < copied.Length; i++)
                            if (copied[i] != null && map.TryGetValue(copied[i], out Object element)) copied[i] = element;
                        f.SetValue(c, copied);
                    }
                }
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, string name, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.position = source.transform.position;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, child.gameObject.name, map).transform.SetParent(copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws for a tag not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        internal bool active = true, kept, destroyed;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal string Label => tag == "Untagged" ? name : $"{name} [{tag}]";
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only sets the flag. Unity runs Awake and OnEnable at once on activation, while here
        /// Awake comes with the next frame and OnEnable is never sent.
        /// </summary>
        public void SetActive(bool value) => active = value;

        /// <summary>
        /// Awake waits for the next frame, unlike Unity, which calls it during AddComponent on an
        /// active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) =>
            Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && !o.destroyed);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Tick(float deltaTime) { }
        internal virtual string Look() => null;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        /// <summary>
        /// A plain world position: children do not move with their parent, unlike Unity.
        /// </summary>
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        public static float deltaTime => Engine.FrameTime;
        public static float time => Engine.time;
        /// <summary>
        /// Simulated time, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => Engine.time;
    }

    public static class Input
    {
        public static bool GetKeyUp(KeyCode key) => Engine.released.Contains(key);
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; }
        public static string streamingAssetsPath { get; set; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
        public static bool operator ==(Color x, Color y) => x.Equals(y);
        public static bool operator !=(Color x, Color y) => !x.Equals(y);
        /// <summary>
        /// Exact comparison; Unity's == allows a small tolerance.
        /// </summary>
        public override bool Equals(object other) => other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        public override string ToString() => FormattableString.Invariant($"RGBA({r:0.000}, {g:0.000}, {b:0.000}, {a:0.000})");
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public class Material
    {
        internal Renderer owner;

        /// <summary>
        /// Unlike Unity, the material keeps no colour; this only logs it.
        /// </summary>
        public void SetColor(string property, Color color) => Engine.Log(owner.gameObject.name, $"{property} {color}");
    }

    public class Renderer : Component
    {
        Material shared;
        public Material material => shared ??= new Material { owner = this };
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool loop;
        public Color startColor;
        public bool isPlaying { get; private set; }
        float played;

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
            played = 0;
            Engine.Log(gameObject.name, $"partícula {startColor}{(loop ? " en bucle" : "")}");
        }

        public void Stop(bool withChildren = true) => isPlaying = false;

        /// A one-shot burst lasts a second; a looping one goes on until Stop.
        internal override void Tick(float deltaTime)
        {
            played += deltaTime;
            // Unity bases this on the system's duration and particle lifetimes, not a fixed
            // second.
            if (!loop && played >= 1) isPlaying = false;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger;
        internal virtual bool Overlaps(Collider other) => false;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override bool Overlaps(Collider other)
        {
            if (!(other is BoxCollider box)) return false;
            Vector3 a = transform.position + center, b = box.transform.position + box.center;
            // Unity sends trigger messages only when a Rigidbody is involved. Here two boxes are
            // enough, and rotation and scale are ignored.
            return Math.Abs(a.x - b.x) * 2 < size.x + box.size.x && Math.Abs(a.y - b.y) * 2 < size.y + box.size.y
                && Math.Abs(a.z - b.z) * 2 < size.z + box.size.z;
        }
    }

    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] values, int offsetSamples)
        {
            Array.Clear(values);
            Array.Copy(data, offsetSamples * channels, values, 0, Math.Max(0, Math.Min(values.Length, data.Length - offsetSamples * channels)));
            return true;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float time;
        public bool isPlaying { get; private set; }
        bool paused;

        public void Play() { time = 0; paused = false; isPlaying = true; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
        public void UnPause() { if (paused) { paused = false; isPlaying = true; } }

        internal override void Tick(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime;
            if (time >= clip.length) { isPlaying = false; time = 0; }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        internal override string Look() => text == null ? null : $"\"{text}\"";
    }

    public class Image : Component
    {
        public Color color = Color.white;
        /// <summary>
        /// Unity clamps fillAmount to 0..1 when it is set; this field takes any value.
        /// </summary>
        public float fillAmount = 1;
        /// The fill as far as a player can see it, to a hundredth.
        internal override string Look() => FormattableString.Invariant($"{color} relleno {fillAmount:0.00}");
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
        public static void LoadSceneAsync(string sceneName) => Engine.sceneLoading = sceneName;
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// Only so that `using UnityEngine.SocialPlatforms;` compiles.
    public interface ISocialPlatform { }
}
