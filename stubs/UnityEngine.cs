// A plain stand-in for the Unity engine, which can't run here: only the members that src/, the
// example and the tests call, and Engine, which plays the engine's own loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class SerializeField : Attribute { }

    public class PropertyAttribute : Attribute { }

    public class Object {
        public string name;

        /// <summary>
        /// Unload takes the object out of the loaded list at once and sends only OnDisable to its
        /// components. Unity delays Destroy until the end of the frame and also calls OnDestroy.
        /// </summary>
        public static void Destroy(GameObject o) => Engine.Unload(o);

        public static void DontDestroyOnLoad(GameObject o) => o.kept = true;

        public static T[] FindObjectsOfType<T>() => Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object {
        internal List<Component> components = new();
        internal bool kept;
        public Transform transform;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T { gameObject = this, name = name };
            components.Add(c);
            Engine.Send(c, "Awake");
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    public class Transform : Component {
        public Vector3 position;
        internal List<Transform> children = new();
        private Transform parent_;

        public Transform parent {
            get => parent_;
            set { parent_?.children.Remove(this); (parent_ = value)?.children.Add(this); }
        }

        /// <summary>
        /// Here only direct children are matched by exact name. Unity's Transform.Find also accepts
        /// slash-separated paths to deeper children.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class SpriteRenderer : Behaviour { }

    public class Canvas : Behaviour { }

    public class Animator : Behaviour {
        private Dictionary<string, bool> bools = new();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class ParticleSystem : Component {
        public bool isPlaying;

        public void Play() {
            isPlaying = true;
            Debug.Log(name + " plays");
        }
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
        internal List<(string name, IEnumerator routine)> routines = new();

        public void StartCoroutine(IEnumerator routine, string name = null) {
            IEnumerator run = Run(routine);
            if (run.MoveNext())
                routines.Add((name, run));
        }

        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Send(this, methodName), methodName);

        public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);

        private static IEnumerator Run(IEnumerator routine) {
            while (routine.MoveNext()) {
                float end = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
                do yield return null; while (Time.time < end);
            }
        }
    }

    public record WaitForSeconds(float seconds);

    public static class Time {
        public static float deltaTime, time;
    }

    public static class Mathf {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class Random {
        private static System.Random random = new();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public record struct Vector3(float x, float y, float z) {
        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    }

    public class Sprite : Object { }

    public class AudioClip : Object {
        public float length;
    }

    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        private float end;

        public bool isPlaying => Time.time < end;

        public void Play() {
            end = loop ? float.PositiveInfinity : Time.time + clip.length;
            Debug.Log("plays " + clip.name + " at volume " + volume);
        }

        public void Stop() => end = 0;
    }

    public static class Engine {
        internal static List<GameObject> objects = new();

        /// <summary>
        /// One frame: Start where not yet sent, then each Update and its coroutines.
        /// </summary>
        public static void Step(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour[] behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToArray();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours) {
                Send(b, "Update");
                // Coroutines advance only for behaviours that are enabled this frame. In Unity,
                // disabling a MonoBehaviour does not stop its running coroutines.
                b.routines.RemoveAll(r => !r.routine.MoveNext());
            }
        }

        public static void LoadScene() {
            foreach (GameObject o in objects.Where(o => !o.kept).ToArray())
                Unload(o);
        }

        internal static void Unload(GameObject o) {
            objects.Remove(o);
            foreach (Component c in o.components)
                Send(c, "OnDisable");
        }

        internal static object Send(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
    }

    public class Image : Component {
        public Sprite sprite;
    }
}
