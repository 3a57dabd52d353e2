// Stand-in for the Unity engine: scene objects, components, the transform hierarchy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// ToString gives the bare name here, while Unity's Object.ToString adds the type in
        /// parentheses after the name.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Clone(original);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        /// <summary>Ends at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null)) Scene.toDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Scene.Live().SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        /// <summary>With includeInactive, the scene's inactive objects too; never a prefab.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Scene.Live(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();

        static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            Scene.objects.Add(copy);
            if (copy.running) copy.Activate(true);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { tag = source.tag, active = source.active };
            map[source] = copy;
            Transform s = source.transform, t = copy.transform;
            map[s] = t;
            t.localPosition = s.localPosition;
            t.localRotation = s.localRotation;
            t.localScale = s.localScale;
            foreach (Component c in source.components.Skip(1))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true), false);
            foreach (Transform child in s)
                CloneTree(child.gameObject, map).transform.SetParent(t, false);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out Object c) ? c : o;
                case UnityEvent e: return e.Remapped(map);
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                    return copy;
                case IList l when value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in l) list.Add(Remap(item, map));
                    return list;
                default: return value;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>Set by the host on a prefab's root: the prefab stays out of the running scene.</summary>
        public bool isPrefab;
        public string tag = "Untagged";
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            Attach(new Transform(), false);
            if (register) Scene.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !Root().isPrefab && Scene.objects.Contains(Root());
        internal bool running => inScene && activeInHierarchy;

        GameObject Root() => transform.parent == null ? this : transform.parent.gameObject.Root();

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = running;
            active = value;
            if (was != running) Activate(value);
        }

        /// <summary>Awake and OnEnable (or OnDisable) over the part of the hierarchy that is active.</summary>
        internal void Activate(bool on)
        {
            foreach (Component c in components.ToArray()) c.Activate(on);
            foreach (Transform child in transform)
                if (child.gameObject.active) child.gameObject.Activate(on);
        }

        internal Component Attach(Component c, bool wake)
        {
            c.owner = this;
            components.Add(c);
            if (wake && running) c.Activate(true);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)Attach(Activator.CreateInstance<T>(), true);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            var found = new List<T>(GetComponents<T>());
            foreach (Transform child in transform) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            return found.ToArray();
        }

        /// <summary>Calls the named method, public or not, on every behaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            // When no behaviour has the named method, this stub passes over the call silently,
            // while Unity's SendMessage by default logs an error when it finds no receiver.
            foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
                b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(b, null);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        internal virtual void Activate(bool on) { }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true, awake, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awake && gameObject.running) Call(value ? "OnEnable" : "OnDisable");
            }
        }

        internal override void Activate(bool on)
        {
            if (on && !awake) { awake = true; Call("Awake"); }
            if (isEnabled && awake) Call(on ? "OnEnable" : "OnDisable");
            if (!on && this is MonoBehaviour m) m.coroutines.Clear();
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a lifecycle message (Start, Update, ...) that the behaviour declares, public or not.</summary>
        internal void Call(string message)
        {
            var key = (GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = m;
            }
            m?.Invoke(this, null);
        }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> steps = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine();
            if (!gameObject.running)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return co;
            }
            co.steps.Push(routine);
            if (Step(co)) coroutines.Add(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield; false once it has ended.</summary>
        internal static bool Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (co.steps.Count > 0)
            {
                IEnumerator top = co.steps.Peek();
                if (!top.MoveNext()) { co.steps.Pop(); continue; }
                // A yielded WaitForSeconds sets the resume time. Any other yielded value,
                // including a Coroutine returned by StartCoroutine, only waits until the next
                // frame here, while Unity holds the caller until that coroutine has ended.
                if (top.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                else if (top.Current is IEnumerator nested) { co.steps.Push(nested); continue; }
                return true;
            }
            return false;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        internal void Detach() => parentTransform?.children.Remove(this);

        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>With worldPositionStays, the world position, rotation and scale are kept.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.running;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            parentTransform = p;
            if (p == null) { if (!Scene.objects.Contains(gameObject)) Scene.objects.Add(gameObject); }
            else Scene.objects.Remove(gameObject);
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            if (was != gameObject.running) gameObject.Activate(!was);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent == null ? local : parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = Quaternion.Inverse(localRotation) * ((parent == null ? world : parent.InverseTransformPoint(world)) - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, localScale.z == 0 ? 0 : p.z / localScale.z);
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
    }
}
