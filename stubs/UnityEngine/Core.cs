// Stand-in for the Unity engine (not Unity itself): scene objects, components, message methods
// and the engine's static helpers, only as far as the scripts in src/ and the host example use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Copy(original, parent, original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, string name)
        {
            GameObject copy = new GameObject(name);
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Fields are copied as they are, so a field that refers to the original or
                        // its children still points there; Unity's Instantiate remaps such
                        // references to the copy.
                        f.SetValue(n, f.GetValue(c));
                    }
                }
                copy.Attach(n);
            }
            foreach (Transform child in original.transform.children.ToArray())
            {
                Copy(child.gameObject, copy.transform, child.gameObject.name);
            }
            return copy;
        }

        /// <summary>
        /// Takes the object and its children out of the scene; a second call does nothing.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            if (obj == null || obj.destroyed) return;
            // Removal happens at once; Unity destroys the object only at the end of the frame.
            obj.transform.parent = null;
            obj.Remove();
        }
    }

    public class GameObject : Object
    {
        /// <summary>Every object in the scene, in creation order.</summary>
        public static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        public bool activeSelf { get; private set; } = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        internal void Remove()
        {
            destroyed = true;
            all.Remove(this);
            foreach (Transform child in transform.children) child.gameObject.Remove();
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components) if (c is T t) return t;
            return null;
        }

        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            return all.Find(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// One frame step for the host: Start for every component that is active in the hierarchy and
        /// has not started (again while objects became active during the pass), then Update.
        /// </summary>
        public static void Step()
        {
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.started || !b.gameObject.activeInHierarchy) continue;
                    b.started = started = true;
                    // Only Start and Update are ever sent here, so Awake, OnEnable and OnDisable
                    // never run, and SetActive only sets the flag, unlike in Unity.
                    b.Message("Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.gameObject.activeInHierarchy) b.Message("Update");
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in all.ToArray())
            {
                foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b) list.Add(b);
            }
            return list;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Message(string method)
        {
            if (gameObject.destroyed) return;
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                m?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Runs the coroutine to its end at once; a web request it yields has already been answered.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            try
            {
                while (routine.MoveNext()) { }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        /// <summary>
        /// A plain field: moving a parent does not move its children, unlike Unity, where a child's
        /// world position follows its parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion { public float x, y, z, w; }

    /// <summary>A blank placeholder: no art.</summary>
    public class Sprite { }

    public static class Screen
    {
        /// <summary>
        /// Fixed in this stub; in Unity it is the height of the actual screen.
        /// </summary>
        public static int height => 1080;
    }

    public static class Application
    {
        /// <summary>Set by Quit, so the host can end.</summary>
        public static bool quitRequested;
        public static void Quit() { quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        /// <summary>Writes an exception the way Unity's console shows it: type, then message.</summary>
        public static void LogException(Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
    }

    public static class Input
    {
        /// <summary>Keys the host holds during the current frame step.</summary>
        public static readonly HashSet<string> held = new HashSet<string>();
        public static bool GetKey(string name) => held.Contains(name);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) { generator = new System.Random(seed); }
        /// <summary>
        /// A seed gives System.Random's sequence, not Unity's, so the same seed rolls other numbers
        /// here; max is never returned, while Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
        public static int Abs(int value) => Math.Abs(value);
    }

    /// <summary>
    /// Kept in one JSON file so that what is stored survives a restart; path picks the file.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BattleCalculator", "PlayerPrefs.json");

        static Dictionary<string, string> Load() => File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }

        public static string GetString(string key) => Load().TryGetValue(key, out string value) ? value : "";
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard.</summary>
        public static string systemCopyBuffer = "";
    }

    public class TextEditor
    {
        public string text = "";
        /// <summary>
        /// Empty in this stub; in Unity it selects the text. Copy below copies all the text
        /// whatever is selected, whereas Unity copies only the selection.
        /// </summary>
        public void SelectAll() { }
        public void Copy() { GUIUtility.systemCopyBuffer = text; }
    }

    public class AsyncOperation { }
}
