// Stand-in for the Unity engine (not Unity itself): objects, hierarchy, behaviours, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string m_name = "";
        public virtual string name { get => m_name; set => m_name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o is null && destroyed);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
            => Engine.Instantiate(original, parent, worldPositionStays);
        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) Engine.pendingDestroy.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (!go) return;
            if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects.");
            else go.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, asset, keep;
        internal string prefab; // set on a prefab template (Resources.Load)
        public Transform transform => (Transform)components[0];

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            var t = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.go = this;
            components.Add(t);
            Engine.objects.Add(this);
            if (Engine.building > 0) Engine.created.Add(this);
            foreach (var type in types) if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
        }

        public bool activeSelf => activeSelfValue;
        internal bool ActiveChain => activeSelfValue && (transform.parent == null || transform.parent.gameObject.ActiveChain);
        public bool activeInHierarchy => !destroyed && !asset && ActiveChain;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was && !value) Engine.Deactivate(this);
            else if (!was && activeInHierarchy) Engine.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                var rt = new RectTransform();
                rt.CopyFrom(transform);
                components[0] = rt;
                return rt;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.OnAdded(c);
            if (c is MonoBehaviour mb && activeInHierarchy && Engine.building == 0) Engine.Wake(mb);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> list, bool inactive)
        {
            if (!inactive && !g.ActiveChain) return;
            list.AddRange(g.components.OfType<T>());
            foreach (var c in g.transform.children.ToArray()) Collect(c.gameObject, list, inactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.ActiveChain && t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default;
        }

        // By name, by path ("Canvas/Bar/Circle") or from a root ("/Canvas"); active objects only.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var g in Engine.SceneOrder())
            {
                if (g.name != parts[0] || (rooted && g.transform.parent != null) || !g.activeInHierarchy) continue;
                var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition, localScale = Vector3.one, localEulerAngles;

        internal void CopyFrom(Transform t)
        {
            go = t.go; m_parent = t.m_parent; children = t.children;
            localPosition = t.localPosition; localScale = t.localScale; localEulerAngles = t.localEulerAngles;
            if (m_parent != null) m_parent.children[m_parent.children.IndexOf(t)] = this;
            foreach (var c in children) c.m_parent = this;
        }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == m_parent) return;
            Vector3 pos = position, euler = eulerAngles, scale = lossyScale;
            bool was = go.activeInHierarchy;
            m_parent?.children.Remove(this);
            m_parent = p;
            if (p != null) { p.children.Add(this); go.keep = false; }
            if (worldPositionStays)
            {
                position = pos; eulerAngles = euler;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was && !go.activeInHierarchy) Engine.Deactivate(go);
            else if (!was && go.activeInHierarchy) Engine.Activate(go);
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles
        {
            // Parent and child Euler angles are simply added per axis, which matches Unity's
            // rotation only for turns about z alone.
            get => Norm(m_parent == null ? localEulerAngles : localEulerAngles + m_parent.eulerAngles);
            set => localEulerAngles = Norm(m_parent == null ? value : value - m_parent.eulerAngles);
        }
        static Vector3 Norm(Vector3 e) => new Vector3(Mathf.Repeat(e.x, 360), Mathf.Repeat(e.y, 360), Mathf.Repeat(e.z, 360));
        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(localScale, m_parent.lossyScale);

        /// <summary>
        /// Only the z rotation is applied and the x and y angles are ignored, unlike Unity's full
        /// 3D rotation; with z at 90 and unit scale, local (1, 0) maps to (0, 1) plus
        /// localPosition.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            float r = localEulerAngles.z * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
            float x = p.x * localScale.x, y = p.y * localScale.y;
            var v = new Vector3(x * c - y * s + localPosition.x, x * s + y * c + localPosition.y, p.z * localScale.z + localPosition.z);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var p = (m_parent == null ? w : m_parent.InverseTransformPoint(w)) - localPosition;
            float r = -localEulerAngles.z * Mathf.Deg2Rad, c = Mathf.Cos(r), s = Mathf.Sin(r);
            return new Vector3(Div(p.x * c - p.y * s, localScale.x), Div(p.x * s + p.y * c, localScale.y), Div(p.z, localScale.z));
        }

        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.children.IndexOf(this);
        public void SetAsLastSibling()
        {
            if (m_parent == null) return;
            m_parent.children.Remove(this);
            m_parent.children.Add(this);
        }
        // Path of child names ("a/b/c"); inactive children are found too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        /// <summary>
        /// Enumerates a copy of the children taken when the loop starts, so reparenting children
        /// inside a foreach does not skip any, as it can in Unity.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && go.activeInHierarchy && mb.awoken) Engine.SetLive(mb, value);
                if (this is Animator a && value) a.Restart();
            }
        }
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, root = routine };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.root == routine) c.done = true; }
        public void StopCoroutine(Coroutine co) { if (co != null && co.owner == (object)this) co.done = true; }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    // Waits while keepWaiting is true (checked each frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Func<bool> ready;
        internal int frame;

        // Runs until the next yield: nested IEnumerators run inside, others set what to wait for.
        internal void Step()
        {
            frame = Time.frameCount;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                var e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                // A WaitForSeconds counts as done 0.1 ms before its end: 0.5 s started at time 2
                // resumes on the first frame whose Time.time is at least 2.4999.
                if (y is WaitForSeconds w) { float until = Time.time + w.seconds - 1e-4f; ready = () => Time.time >= until; }
                else if (y is Coroutine c) ready = () => c.done;
                else if (y is AsyncOperation op) ready = () => op.isDone;
                else ready = null;
                return;
            }
        }
    }

    public static class Time
    {
        internal static double t;
        public static float time => (float)t;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        static void Write(string kind, object m)
        {
            Player.Log.Add(kind + " " + m);
            Console.WriteLine(kind == "log" ? "" + m : kind + ": " + m);
        }
        public static void Log(object message) => Write("log", message);
        public static void LogWarning(object message) => Write("warning", message);
        public static void LogError(object message) => Write("error", message);
        /// <summary>
        /// A TargetInvocationException is logged as its inner exception here, so an error thrown in
        /// a message called by reflection shows the script's own exception.
        /// </summary>
        public static void LogException(Exception e) => Write("error", e is TargetInvocationException t ? t.InnerException : e);
    }

    // Inspector attributes: no effect outside the editor.
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    // Honoured by AddComponent: the required component is added first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { internal Type type; public RequireComponent(Type t) { type = t; } }

    // The frame loop and object bookkeeping behind the API above; Player drives it.
    internal static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> created = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        internal static int building;

        internal static IEnumerable<GameObject> Live() => SceneOrder().Where(g => g.activeInHierarchy);
        // Scene objects (no assets), roots in creation order, each hierarchy depth-first.
        internal static IEnumerable<GameObject> SceneOrder()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && !g.asset && g.transform.parent == null)
                    foreach (var t in g.GetComponentsInChildren<Transform>(true)) yield return t.gameObject;
        }

        internal static void OnAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_methods[(type, name)] = m;
        }
        // Calls a message such as "Awake"; an exception is logged, as Unity does.
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return;
            try
            {
                // Any message that returns an IEnumerator runs as a coroutine here, Awake and
                // Update included, while Unity does so for Start but not for Awake or Update.
                if (m.Invoke(mb, null) is IEnumerator e && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && mb.go.activeInHierarchy && !mb.destroyed) SetLive(mb, true);
        }
        internal static void SetLive(MonoBehaviour mb, bool on)
        {
            if (mb.live == on) return;
            mb.live = on;
            Call(mb, on ? "OnEnable" : "OnDisable");
        }
        internal static void Activate(GameObject g)
        {
            if (building > 0 || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb) Wake(mb);
                else if (c is Animator a) a.Restart();
            foreach (var t in g.transform.children.ToArray()) Activate(t.gameObject);
        }
        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour mb) { SetLive(mb, false); mb.StopAllCoroutines(); }
            foreach (var t in g.transform.children.ToArray()) if (t.go.activeSelf) Deactivate(t.gameObject);
        }

        internal static void BeginBuild() => building++;
        // After the outermost build, wakes the top of each newly built hierarchy.
        internal static void EndBuild()
        {
            if (--building > 0) return;
            var list = created.ToArray();
            created.Clear();
            var set = new HashSet<GameObject>(list);
            foreach (var g in list)
                if (!g.destroyed && (g.transform.parent == null || !set.Contains(g.transform.parent.gameObject))) Activate(g);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy) Deactivate(g);
                foreach (var t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
                foreach (var c in g.components.ToArray()) Kill(c);
                g.transform.m_parent?.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Transform) Debug.LogError("Can't destroy a Transform.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { SetLive(mb, false); mb.StopAllCoroutines(); }
                Kill(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // One frame, in the order Unity runs it.
        internal static void Frame()
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            foreach (var mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, "Update");
            foreach (var a in Live().SelectMany(g => g.GetComponents<Animator>()).ToArray()) if (a.enabled) a.Advance(Time.deltaTime);
            // Each behaviour whose own object has an enabled 2D collider under the mouse gets
            // OnMouseOver, and only after Update; Unity sends it just to the front object its ray
            // hits, and before Update.
            foreach (var mb in behaviours.ToArray())
                if (mb.live && !mb.destroyed && Method(mb.GetType(), "OnMouseOver") != null
                    && mb.go.GetComponents<Collider2D>().Any(c => c.enabled && c.OverlapPoint(Input.MouseWorld))) Call(mb, "OnMouseOver");
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.frame == Time.frameCount || co.owner.destroyed || !co.owner.go.activeInHierarchy) continue;
                if (co.ready == null || co.ready()) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var mb in behaviours.ToArray())
                if (mb.live && mb.started && !mb.destroyed) Call(mb, "LateUpdate");
            foreach (var d in pendingDestroy.Where(d => d.at <= Time.time + 1e-4f).ToArray())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
        }

        // Instantiate: a prefab template is built afresh by its builder; anything else is cloned.
        internal static T Instantiate<T>(T original, Transform parent, bool worldStays) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // Anything that is neither a GameObject nor a component is copied with
                // MemberwiseClone, so its lists and arrays are shared with the original, unlike
                // Unity, which copies serialized fields.
                return (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            }
            BeginBuild();
            GameObject dst;
            try
            {
                dst = src.prefab != null ? Player.BuildPrefab(src.prefab) : Clone(src);
                dst.name = src.name + "(Clone)";
                if (parent != null) dst.transform.SetParent(parent, worldStays);
            }
            finally { EndBuild(); }
            if (original is GameObject) return dst as T;
            return (T)(object)Map((Component)(object)original, src, dst);
        }

        // The counterpart of c (under src) in the copy dst: same child path, same index among its type.
        static Component Map(Component c, GameObject src, GameObject dst)
        {
            var path = new List<int>();
            for (var t = c.transform; t != src.transform; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            var d = dst.transform;
            foreach (int i in path) d = d.GetChild(i);
            var same = c.gameObject.components.Where(x => x.GetType() == c.GetType()).ToList();
            return d.gameObject.components.Where(x => x.GetType() == c.GetType()).ElementAt(same.IndexOf(c));
        }

        static GameObject Clone(GameObject src)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(src, null, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            return copy;
        }
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name);
            if (src.transform is RectTransform srt) { var rt = g.AddComponent<RectTransform>(); rt.sizeDelta = srt.sizeDelta; rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; }
            g.activeSelfValue = src.activeSelfValue;
            var t = g.transform;
            if (parent != null) { t.m_parent = parent; parent.children.Add(t); }
            t.localPosition = src.transform.localPosition; t.localScale = src.transform.localScale; t.localEulerAngles = src.transform.localEulerAngles;
            map[src] = g; map[src.transform] = t;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                OnAdded(n);
                map[c] = n;
            }
            foreach (var ch in src.transform.children) CloneTree(ch.gameObject, t, map);
            return g;
        }
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            // Like Unity's serializer: engine state, and the scripts' public or [SerializeField] fields.
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == typeof(Engine).Assembly || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !typeof(IDictionary).IsAssignableFrom(f.FieldType)))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }
        /// <summary>
        /// Only Object references, arrays and generic lists are handled; any other class instance
        /// is passed on as is, so original and copy share it, where Unity's serializer copies a
        /// Serializable class by value.
        /// </summary>
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) n.Add(CopyValue(x, map));
                return n;
            }
            if (v is Events.UnityEventBase e) return e.Copy();
            return v;
        }
    }
}
