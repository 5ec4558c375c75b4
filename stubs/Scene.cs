// Stand-in for the Unity engine (UnityEngine): objects, components and the one scene they live in.
// Not Unity's code: only the members that the Robot Breakdown scripts and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        // Takes effect at the end of the frame, or after the delay.
        public static void Destroy(Object obj, float t = 0f) => Engine.doomed.Add(((GameObject)obj, Time.time + t));

        public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Copies the whole object with its children and components; references inside it point at the copy's own parts.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var originals = original.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var g in originals)
            {
                // MemberwiseClone carries over the original's awoken and started flags, so a copy
                // of an already-started behaviour never gets Awake or Start, and a fresh copy
                // waits for the next Step; Unity runs Awake and OnEnable on an active copy within
                // Instantiate, and Start before its first Update.
                map[g] = Clone.Invoke(g, null);
                g.components.ForEach(c => map[c] = Clone.Invoke(c, null));
            }
            map.Values.ToList().ForEach(o => CopyFields(o, map));
            var copy = (GameObject)map[original];
            copy.transform.parent = null;
            copy.transform.localPosition = position;
            copy.transform.rotation = rotation;
            Engine.objects.AddRange(originals.Select(g => (GameObject)map[g]));
            return copy;
        }

        static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType || (v is Object && !map.ContainsKey(v)))
            {
                return v;
            }
            if (!map.TryGetValue(v, out var copy))
            {
                map[v] = copy = v is Array a ? a.Clone() : Clone.Invoke(v, null);
                CopyFields(copy, map);
            }
            return copy;
        }

        static void CopyFields(object o, Dictionary<object, object> map)
        {
            if (o is Array a)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(Copy(a.GetValue(i), map), i);
                }
                return;
            }
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(o, Copy(f.GetValue(o), map));
                }
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            (includeInactive || activeInHierarchy ? components.OfType<T>() : Enumerable.Empty<T>())
            .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();

        // OnEnable for each behaviour that this wakes (Awake first, the first time); deactivating stops coroutines.
        public void SetActive(bool value)
        {
            if (value == activeSelf)
            {
                return;
            }
            activeSelf = value;
            foreach (var b in GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!value)
                {
                    // Only coroutines stop here; Unity would also send OnDisable, which this stub
                    // never does.
                    b.routines.Clear();
                }
                else if (b.isActiveAndEnabled)
                {
                    b.Enable();
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;

        public Vector3 position
        {
            // Adds only the parent's offset; Unity's world position also applies the parent's
            // rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        /// <summary>
        /// Same value as rotation, unlike Unity, where the local rotation is taken relative to the
        /// parent.
        /// </summary>
        public Quaternion localRotation
        {
            get => rotation;
            set => rotation = value;
        }

        public void SetParent(Transform p)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }

        public Transform FindChild(string n) => children.FirstOrDefault(c => c.gameObject.name == n);
        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position);
        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy && !destroyed;
    }

    // Awake, OnEnable, Start, Update and the trigger messages are called by name, as Unity does.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<(IEnumerator routine, float until)> routines = new List<(IEnumerator, float)>();

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? Time.deltaTime)));
            }
        }

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            Send("OnEnable");
        }

        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    }

    // The host's side of the engine: a new scene, and one frame of a fixed time step.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(GameObject target, float at)> doomed = new List<(GameObject, float)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void NewScene()
        {
            objects.ForEach(g => g.destroyed = true);
            objects.Clear();
            doomed.Clear();
            touching.Clear();
            Time.time = 0;
            Input.SetMouseButton(false);
        }

        // input: what the event system hands on this frame, after Start and before Update.
        public static void Step(Action input = null)
        {
            Time.time += Time.deltaTime;
            // Only enabled behaviours are woken; Unity calls Awake on a disabled script too once
            // its object is active.
            Live().Where(b => !b.awoken).ToList().ForEach(b => b.Enable());
            foreach (var b in Live().Where(b => !b.started))
            {
                if (b.isActiveAndEnabled)
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            var updated = Live().Where(b => b.started).ToList();
            input?.Invoke();
            updated.Where(b => b.isActiveAndEnabled).ToList().ForEach(b => b.Send("Update"));
            Triggers();
            foreach (var b in Live())
            {
                foreach (var r in b.routines.ToList())
                {
                    if (r.until <= Time.time && b.routines.Remove(r))
                    {
                        b.StartCoroutine(r.routine);
                    }
                }
            }
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                Kill(d.target);
            }
            // The button keeps its state; a release shows for this frame only.
            Input.SetMouseButton(Input.GetMouseButton(0));
        }

        static List<MonoBehaviour> Live() => Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();

        // Trigger contacts from the objects' positions and their spheres' radii.
        static void Triggers()
        {
            var colliders = Object.FindObjectsOfType<SphereCollider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in colliders)
            {
                foreach (var b in colliders)
                {
                    if (a != b && (a.transform.position - b.transform.position).magnitude <= a.radius + b.radius)
                    {
                        now.Add((a, b));
                    }
                }
            }
            // No OnTriggerEnter is sent and no Rigidbody is needed; in Unity a first contact gives
            // OnTriggerEnter, then OnTriggerStay while it lasts.
            foreach (var (a, b) in now)
            {
                Message(a, "OnTriggerStay", b);
            }
            foreach (var (a, b) in touching.Except(now))
            {
                Message(a, "OnTriggerExit", b);
            }
            touching = now;
        }

        static void Message(Collider to, string message, Collider other)
        {
            if (to && other)
            {
                to.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send(message, other));
            }
        }

        static void Kill(GameObject g)
        {
            g.transform.parent?.children.Remove(g.transform);
            g.transform.children.ToList().ForEach(c => Kill(c.gameObject));
            // No OnDisable or OnDestroy is sent, unlike Unity.
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            objects.Remove(g);
        }
    }
}
