// Stand-in for the game engine (see README): the objects, behaviours and frame step that the scripts
// in src/ run on, and the hooks that the console start drives it by. Not the engine itself.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class SerializeField : System.Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool dead;

        /// <summary>
        /// Destroyed, or part of a destroyed object; such an object compares equal to null.
        /// </summary>
        internal virtual bool Dead => dead;

        static bool Alive(Object o) => o is object && !o.Dead;

        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => Alive(o);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.destroying.Add(obj);
            }
        }

        /// <summary>
        /// This casts to GameObject, so passing a component throws an InvalidCastException here,
        /// whereas Unity keeps the component's whole GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }

        public static T FindAnyObjectByType<T>() where T : Component => Engine.Live<T>().FirstOrDefault();

        public static T FindObjectOfType<T>() where T : Component => FindAnyObjectByType<T>();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal bool kept;
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal override bool Dead => dead || transform.parent is object && transform.parent.Dead;

        internal bool Kept => kept || transform.parent is object && transform.parent.gameObject.Kept;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes; unlike Unity, no OnEnable or OnDisable is called.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Unlike Unity, which calls Awake at once when the object is active, Awake here waits for
        /// the next Engine.Step.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Finds an active object by name.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && !o.Dead && o.activeInHierarchy);

        /// <summary>
        /// Calls the method of that name on each live behaviour of this object that has one.
        /// </summary>
        internal void Send(string method, object argument)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().Where(b => !b.Dead).ToList())
            {
                behaviour.Call(method, argument);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        internal override bool Dead => dead || gameObject.Dead;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Position is absolute here: moving a parent leaves its children in place, unlike Unity, where
    /// children follow their parent's transform.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Routine running = new Engine.Routine { owner = this, body = routine };
            if (Engine.Advance(running))
            {
                Engine.routines.Add(running);
            }
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(CallLater(methodName, time));
        }

        IEnumerator CallLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Call(methodName, null);
        }

        internal void Call(string method, object argument)
        {
            MethodInfo found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            found?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, found.GetParameters().Length == 0 ? null : new[] { argument }, null);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The host's loop: the live objects and one frame step at a fixed 1/60 s.
    /// </summary>
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<Object> destroying = new List<Object>();
        internal static int frame = 0;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float wakeAt;
            public int frame;
        }

        internal static IEnumerable<T> Live<T>() where T : Component =>
            objects.Where(o => !o.Dead && o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>
        /// The behaviours live now, each checked again as a loop reaches it.
        /// </summary>
        static IEnumerable<MonoBehaviour> Running() => Live<MonoBehaviour>().Where(b => !b.Dead && b.enabled && b.gameObject.activeInHierarchy);

        /// <summary>
        /// Runs a coroutine to its next yield; false once it has ended.
        /// </summary>
        internal static bool Advance(Routine routine)
        {
            routine.frame = frame;
            if (!routine.body.MoveNext())
            {
                return false;
            }
            routine.wakeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        public static void Step()
        {
            frame++;
            Time.time += Time.deltaTime;

            // Running skips disabled behaviours, so their Awake waits until they are enabled;
            // Unity calls Awake on an active object even while the script is disabled.
            foreach (MonoBehaviour b in Running().Where(b => !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake", null);
            }
            foreach (MonoBehaviour b in Running().Where(b => !b.started))
            {
                b.started = true;
                b.Call("Start", null);
            }

            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour b in Running())
                {
                    b.Call("FixedUpdate", null);
                }
                Physics2D.Step(Time.deltaTime);
            }

            foreach (MonoBehaviour b in Running())
            {
                b.Call("Update", null);
            }

            foreach (Routine routine in routines.ToList())
            {
                if (routine.owner.Dead || routine.frame < frame && Time.time >= routine.wakeAt && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }

            destroying.ForEach(o => o.dead = true);
            destroying.Clear();
            if (SceneManager.pending != null)
            {
                objects.Where(o => !o.Kept).ToList().ForEach(o => o.dead = true);
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                SceneManager.scenes[scene]();
            }
            objects.RemoveAll(o => o.Dead);
            Input.keysDown.Clear();
            Input.mouseUp = false;
        }
    }
}
