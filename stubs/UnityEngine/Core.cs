// Stand-in for the Unity engine's object model and frame loop: objects, components, Transform,
// MonoBehaviour messages and coroutines, triggers, and the scene that the host builds and runs.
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
        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// Unity calls Awake on an active copy during Instantiate and points references inside the
        /// copied hierarchy at the new copies. Here the copy's scripts wake only in the next
        /// Engine.Frame. Component fields are copied shallowly with MemberwiseClone, so they still
        /// refer to the original's objects.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Clone(null);
        public static void Destroy(Object o, float t = 0) => Engine.doomed.Add((Time.time + t, o));
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool activeSelf = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        // Deactivating an object stops the coroutines under it, as in Unity.
        public void SetActive(bool value)
        {
            activeSelf = value;
            // No OnEnable or OnDisable is sent here. A script on an object activated for the first
            // time gets Awake in the next Engine.Frame, whereas Unity calls these at once.
            if (!value) foreach (MonoBehaviour m in GetComponentsInChildren<MonoBehaviour>()) m.routines.Clear();
        }
        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() where T : class => transform.Walk().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = Attach(new T());
            if (activeInHierarchy && c is MonoBehaviour m) m.Wake();
            return c;
        }

        T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList()) Engine.Call(m, methodName, value);
        }

        public void BroadcastMessage(string methodName)
        {
            foreach (Transform t in transform.Walk().ToList())
                if (t.gameObject.activeInHierarchy) t.gameObject.SendMessage(methodName);
        }

        /// <summary>
        /// A tag that is not defined gives null here, whereas Unity throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);

        internal GameObject Clone(Transform parent)
        {
            GameObject g = new GameObject(parent is null ? name + "(Clone)" : name) { tag = tag, activeSelf = activeSelf };
            g.transform.parentT = parent;
            parent?.children.Add(g.transform);
            g.transform.localPosition = transform.localPosition;
            g.transform.rotation = transform.rotation;
            g.transform.localScale = transform.localScale;
            foreach (Component c in components.Skip(1)) g.Attach(c.Copy());
            foreach (Transform child in transform.children) child.gameObject.Clone(g.transform);
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        public static void print(object message) => Console.WriteLine(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            if (c.Step()) routines.Add(c);
            return c;
        }

        internal void Wake()
        {
            awake = true;
            Engine.Call(this, "Awake");
        }

        internal override Component Copy()
        {
            MonoBehaviour m = (MonoBehaviour)base.Copy();
            m.awake = m.started = false;
            m.routines = new List<Coroutine>();
            return m;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        int frame;

        // Runs the routine to its next yield; false once it has ended.
        internal bool Step()
        {
            frame = Engine.frame;
            return routine.MoveNext();
        }

        internal bool Ready()
        {
            if (frame == Engine.frame) return false;
            switch (routine.Current)
            {
                case WaitForSeconds w: return Time.time >= w.until;
                case WWW w: w.Wait(); return true;
                default: return true;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;

        public Transform parent => parentT;
        public Vector3 position
        {
            // Parent rotation and scale are ignored here. World position is just the parent's
            // position plus localPosition, and rotation is not combined with the parent's, whereas
            // Unity applies all three.
            get => parentT is null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT is null ? value : value - parentT.position;
        }
        public Vector3 localEulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // Keeps the world position, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            position = world;
        }

        public void Translate(Vector3 v) => position += rotation * v;
        public Vector3 TransformDirection(Vector3 v) => rotation * v;

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg, MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        }

        internal IEnumerable<Transform> Walk() => children.SelectMany(c => c.Walk()).Prepend(this);
    }

    /// <summary>The engine's host part: the scene's objects, the frame loop and scene loading.</summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(float at, Object o)> doomed = new List<(float, Object)>();
        internal static int frame { get; private set; }
        internal static string pending;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The scene builders, by scene name, that Load and Application.LoadLevel call.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void Load(string scene)
        {
            foreach (GameObject g in objects.ToList()) Kill(g);
            objects.Clear();
            doomed.Clear();
            touching.Clear();
            DG.Tweening.Tween.active.Clear();
            pending = null;
            scenes[scene]();
        }

        /// <summary>Takes an object and its children out of the scene, to be used as a prefab.</summary>
        public static GameObject Prefab(GameObject g)
        {
            foreach (Transform t in g.transform.Walk()) objects.Remove(t.gameObject);
            return g;
        }

        public static GameObject Find(string name) => objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static void Frame()
        {
            frame++;
            // Every frame is exactly 1/60 s here, whereas Unity measures the real frame time.
            // Triggers are checked after Update, coroutines and tweens, whereas Unity sends its
            // physics trigger messages before Update.
            Time.deltaTime = 1 / 60f;
            Time.time += Time.deltaTime;
            foreach (MonoBehaviour m in Live().Where(m => !m.started))
            {
                if (!m.awake) m.Wake();
                m.started = true;
                Call(m, "Start");
            }
            foreach (MonoBehaviour m in Live().Where(m => m.started)) if (!m.destroyed) Call(m, "Update");
            foreach (MonoBehaviour m in Live())
                foreach (Coroutine c in m.routines.ToList())
                    if (m.gameObject.activeInHierarchy && c.Ready() && !c.Step()) m.routines.Remove(c);
            DG.Tweening.DOTween.Update(Time.deltaTime);
            Triggers();
            Input.held.Clear();
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                Kill(d.o);
            }
            if (pending != null) Load(pending);
        }

        static List<MonoBehaviour> Live() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform t in g.transform.Walk().ToList())
                {
                    foreach (Component c in t.gameObject.components.ToList()) Kill(c);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                g.transform.parentT?.children.Remove(g.transform);
                return;
            }
            Component comp = (Component)o;
            comp.gameObject.components.Remove(comp);
            if (comp is MonoBehaviour m && m.awake) Call(m, "OnDestroy");
            comp.destroyed = true;
        }

        // Calls a message by name, private methods included, as Unity does; a script's exception is
        // printed and the frame goes on.
        internal static void Call(MonoBehaviour m, string name, object arg = null)
        {
            if (!methods.TryGetValue((m.GetType(), name), out MethodInfo mi))
                methods[(m.GetType(), name)] = mi = m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (mi == null) return;
            try
            {
                object r = mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e) m.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        // Each pair of colliders, one a trigger or a CharacterController, gets OnTriggerEnter on both
        // when their boxes start to overlap.
        static void Triggers()
        {
            List<Collider> cols = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
            Vector3[] pos = cols.Select(c => c.transform.position).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Vector3 d = pos[i] - pos[j], s = (a.size + b.size) * 0.5f;
                    // Only OnTriggerEnter is sent here, whereas Unity also sends OnTriggerStay and
                    // OnTriggerExit. Unity's boxes also follow rotation and scale, which this
                    // axis-aligned test ignores.
                    if (!(a.isTrigger || b.isTrigger || a is CharacterController || b is CharacterController)
                        || Math.Abs(d.x) >= s.x || Math.Abs(d.y) >= s.y || Math.Abs(d.z) >= s.z) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    a.gameObject.SendMessage("OnTriggerEnter", b);
                    b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            touching = now;
        }
    }
}
