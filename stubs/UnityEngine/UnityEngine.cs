// Stand-in for the Unity engine (UnityEngine), which can't be had here. It holds only the members that
// src/ and the start call, and in Engine the part of the player that runs a scene's scripts frame by
// frame, on a clock that the caller steps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T[] FindObjectsOfType<T>()
        {
            return Engine.Objects.SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when a tag that the
        /// project does not define is set.
        /// </summary>
        public string tag = "Untagged";
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            // The name is matched whole here, whereas Unity's Find reads a name with a slash as a
            // path through the hierarchy.
            return Engine.Objects.FirstOrDefault(o => o.name == name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects.FirstOrDefault(o => o.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field in this stub, with no parent to account for, so it is world and local
        /// position at once; in Unity it is a property worked out through the parents.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        Material instance;

        // As in Unity, reading material gives this renderer its own copy of the material it shows, and
        // setting it shows the material given.
        public Material material
        {
            get
            {
                if (instance != sharedMaterial)
                {
                    instance = sharedMaterial = new Material(sharedMaterial);
                }
                return instance;
            }
            set { sharedMaterial = value; }
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material()
        {
            Engine.Materials.Add(this);
        }

        public Material(Material source) : this()
        {
            name = source.name + " (Instance)";
            floats = new Dictionary<string, float>(source.floats);
        }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Invokes.Add(new Engine.Invocation { Script = this, Method = methodName, Due = Time.time + time, Repeat = repeatRate });
        }

        public void CancelInvoke()
        {
            Engine.Invokes.RemoveAll(i => i.Script == this);
        }

        // Unity finds a script's messages (Start, Update, ...) by name, private ones too.
        internal void Send(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(this, null);
            }
        }
    }

    /// <summary>
    /// Runs the scene: each frame calls Start once on each new script, then Update on each, then the
    /// Invoke callbacks that are due by the scene's clock.
    /// </summary>
    public static class Engine
    {
        internal class Invocation
        {
            public MonoBehaviour Script;
            public string Method;
            public float Due, Repeat;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        internal static readonly List<Material> Materials = new List<Material>();
        static readonly List<MonoBehaviour> started = new List<MonoBehaviour>();

        public static void Frame(float deltaTime)
        {
            Time.time += deltaTime;
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>().Except(started).ToList())
            {
                started.Add(script);
                script.Send("Start");
            }
            foreach (MonoBehaviour script in started.ToList())
            {
                script.Send("Update");
            }
            foreach (Invocation due in Invokes.Where(i => i.Due <= Time.time).ToList())
            {
                if (due.Repeat > 0)
                {
                    due.Due += due.Repeat;
                }
                else
                {
                    Invokes.Remove(due);
                }
                due.Script.Send(due.Method);
            }
        }

        // The player has ended: the scene and its clock are gone.
        internal static void Quit()
        {
            foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>())
            {
                script.Send("OnApplicationQuit");
            }
            Objects.Clear();
            Invokes.Clear();
            Materials.Clear();
            started.Clear();
            Time.time = 0;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public static class Resources
    {
        // Of the loaded objects, this stand-in keeps only the materials.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.Materials.OfType<T>().ToArray();
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static readonly Quaternion identity = new Quaternion { w = 1 };
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Max(0, Math.Min(1, t));
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Prints to standard output, whereas Unity writes the message to its console and log
            // file.
            Console.WriteLine(message);
        }
    }
}
