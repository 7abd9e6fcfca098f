// Stand-in for the Unity engine (not Unity's code): scene objects, components and the frame loop
// that the game's scripts run on, with only the members that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            EngineLoop.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform => GetComponent<Transform>();

        /// <summary>Activating an object for the first time wakes its scripts, as in Unity.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
                    script.Wake();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            // A text mesh is drawn by a renderer on its object.
            if (component is TextMesh && GetComponent<Renderer>() == null)
                AddComponent<Renderer>();
            if (activeSelf)
                (component as MonoBehaviour)?.Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine
        {
            public string name;
            public IEnumerator body;
            public int frame;
        }

        const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        readonly List<Routine> routines = new List<Routine>();
        bool awake, started;

        internal void Wake()
        {
            if (awake) return;
            awake = true;
            Call("Awake");
        }

        internal void Begin()
        {
            if (started) return;
            started = true;
            Call("Start");
        }

        /// <summary>Calls a callback by name, private or public, logging what it throws.</summary>
        internal void Call(string callback, params object[] args)
        {
            MethodInfo method = GetType().GetMethod(callback, AnyMethod);
            if (method == null) return;
            try
            {
                method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        /// <summary>
        /// Unity's StartCoroutine returns a Coroutine; this stub returns nothing.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Run(null, routine);

        public void StartCoroutine(string methodName) =>
            Run(methodName, (IEnumerator)GetType().GetMethod(methodName, AnyMethod).Invoke(this, null));

        public void StopCoroutine(string methodName) => routines.RemoveAll(r => r.name == methodName);

        void Run(string name, IEnumerator body)
        {
            Routine routine = new Routine { name = name, body = body, frame = EngineLoop.frame };
            if (Advance(routine)) routines.Add(routine);
        }

        /// <summary>Resumes, once a frame, the coroutines that were waiting before this frame.</summary>
        internal void ResumeCoroutines()
        {
            foreach (Routine routine in routines.ToArray())
                if (routine.frame < EngineLoop.frame && routines.Contains(routine) && !Advance(routine))
                    routines.Remove(routine);
        }

        /// <summary>
        /// What a coroutine yields is ignored here, so it always resumes on the next frame; Unity
        /// honours yield instructions such as WaitForSeconds and waits the time they ask for.
        /// </summary>
        static bool Advance(Routine routine)
        {
            try
            {
                return routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
        }
    }

    /// <summary>
    /// The host's side of the stand-in: steps frames, sends pause and quit, and lists the live
    /// objects.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int frame;

        public static GameObject[] Objects => objects.ToArray();

        /// <summary>
        /// Each step runs only Start, Update and coroutines; Unity also calls FixedUpdate,
        /// LateUpdate and other callbacks, which this stub never calls.
        /// </summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour script in Scripts()) script.Begin();
            foreach (MonoBehaviour script in Scripts()) script.Call("Update");
            foreach (MonoBehaviour script in Scripts()) script.ResumeCoroutines();
        }

        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour script in Scripts()) script.Call("OnApplicationPause", pause);
        }

        /// <summary>Sends quit to the scripts, then unloads every object.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour script in Scripts()) script.Call("OnApplicationQuit");
            // Objects are dropped without OnDisable or OnDestroy, which Unity calls on the scripts
            // when it unloads them.
            objects.Clear();
        }

        static MonoBehaviour[] Scripts() =>
            objects.Where(o => o.activeSelf)
                .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(s => s.enabled).ToArray();
    }
}
