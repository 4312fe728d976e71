// Stand-in for the Unity engine (not Unity itself): the host's side of Unity's player, editor assets and EventSystem.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Player
    {
        // What happened: "log/warning/error <text>", "sound <path>", "url <url>", "quit", "scene <name>".
        public static List<string> Log = new List<string>();
        static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>();
        internal static string activeScene = "", pendingScene;
        internal static AsyncOperation pendingOp;

        internal static void Record(string line) => Log.Add(line);
        internal static void Print(string line) { Log.Add(line); Console.WriteLine(line); }

        // A scene's builder creates its root objects; they are woken (Awake/OnEnable) after it returns.
        public static void AddScene(string name, Action build) => s_scenes[name] = build;
        // Resources.Load(name) returns the template (built once, never woken); Instantiate builds a fresh copy.
        public static void AddPrefab(string name, Func<GameObject> build) => s_prefabs[name] = build;

        internal static GameObject Template(string name)
        {
            if (s_templates.TryGetValue(name, out var t) && t) return t;
            if (!s_prefabs.ContainsKey(name)) return null;
            Engine.BeginBuild();
            try
            {
                t = s_prefabs[name]();
                foreach (var x in t.GetComponentsInChildren<Transform>(true)) x.gameObject.asset = true;
                t.prefab = name;
            }
            finally { Engine.EndBuild(); }
            return s_templates[name] = t;
        }
        internal static GameObject BuildPrefab(string name) => s_prefabs[name]();

        // Destroys every root that DontDestroyOnLoad does not keep, then builds and wakes the scene.
        public static void LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: not registered with Player.AddScene.");
                return;
            }
            foreach (var g in Engine.objects.ToArray())
                if (!g.destroyed && !g.asset && !g.keep && g.transform.parent == null) Engine.DestroyNow(g);
            activeScene = name;
            Record("scene " + name);
            Engine.BeginBuild();
            try { build(); }
            finally { Engine.EndBuild(); }
        }

        // One frame: a requested scene load, input, Start, Update, Animator, OnMouseOver, coroutines, LateUpdate, Destroy.
        public static void Tick(float dt = 1 / 30f) => Tick(dt, null);
        // events: what the EventSystem delivers in this frame, after the input is read.
        static void Tick(float dt, Action events)
        {
            if (pendingScene != null)
            {
                var (name, op) = (pendingScene, pendingOp);
                pendingScene = null;
                LoadScene(name);
                op.isDone = true;
            }
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.t += dt == 1 / 30f ? 1 / 30.0 : dt; // exact frames: Run(5) ends at 5
            Input.NextFrame();
            events?.Invoke();
            Engine.Frame();
        }
        public static void Run(float seconds)
        {
            for (int i = (int)Math.Ceiling(seconds * 30 - 1e-3); i > 0; i--) Tick();
        }

        // Input takes effect at the next Tick.
        public static void MouseDown(Vector2 screen) { Input.mouse = Input.lastMouse = screen; Input.held = Input.pendDown = true; }
        public static void MouseMove(Vector2 screen) => Input.mouse = screen;
        public static void MouseUp(Vector2 screen) { Input.mouse = screen; Input.held = false; Input.pendUp = true; }
        public static void KeyDown(KeyCode key) => Input.pendKeys.Add(key);

        // The first active object (itself, then its parents) with an enabled component implementing T.
        // A graphic that is no raycast target, or an object scaled to 0 on x or y, lets the pointer through: nothing on it is hit.
        static GameObject Handler<T>(GameObject go)
        {
            var graphic = go ? go.GetComponent<UnityEngine.UI.Graphic>() : null;
            var scale = go ? go.transform.lossyScale : Vector3.one;
            if (graphic != null && !graphic.raycastTarget || scale.x == 0 || scale.y == 0) return null;
            for (var t = go ? go.transform : null; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.components.Any(c => c is T && (!(c is Behaviour b) || b.enabled))) return t.gameObject;
            return null;
        }
        static void Send<T>(GameObject target, Action<T> call)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (var c in target.components.ToArray())
                if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.enabled))
                    try { call(h); } catch (Exception e) { Debug.LogException(e); }
        }

        // A tap on go at its screen point: pointer down, up and click handlers, in one frame.
        public static void Click(GameObject go)
        {
            var data = new PointerEventData { position = Camera.main.WorldToScreenPoint(go.transform.position) };
            Tick(1 / 30f, () =>
            {
                Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(data));
                Send<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(data));
                Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), h => h.OnPointerClick(data));
            });
        }

        // A drag of go with the mouse (Input too) between two screen points: down and begin drag in the first
        // frame, one drag a frame for each step, then up and end drag in a last frame.
        public static void Drag(GameObject go, Vector2 fromScreen, Vector2 toScreen, int steps = 10)
        {
            var data = new PointerEventData { position = fromScreen };
            var drag = Handler<IDragHandler>(go);
            MouseDown(fromScreen);
            Tick(1 / 30f, () =>
            {
                Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(data));
                Send<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
            });
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector2.Lerp(fromScreen, toScreen, (float)i / steps);
                MouseMove(p);
                Tick(1 / 30f, () =>
                {
                    data.delta = p - data.position;
                    data.position = p;
                    Send<IDragHandler>(drag, h => h.OnDrag(data));
                });
            }
            MouseUp(toScreen);
            Tick(1 / 30f, () =>
            {
                data.delta = Vector2.zero;
                Send<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(data));
                Send<IEndDragHandler>(drag, h => h.OnEndDrag(data));
            });
        }

        // Clears everything (objects are destroyed with OnDisable/OnDestroy), registrations included.
        public static void Reset()
        {
            foreach (var g in Engine.objects.ToArray()) if (g.transform.parent == null) Engine.DestroyNow(g);
            Engine.objects.Clear(); Engine.created.Clear(); Engine.behaviours.Clear(); Engine.coroutines.Clear();
            Engine.pendingDestroy.Clear(); Engine.building = 0;
            s_scenes.Clear(); s_prefabs.Clear(); s_templates.Clear();
            activeScene = ""; pendingScene = null; pendingOp = null;
            PlayerPrefs.data.Clear(); Resources.clips.Clear(); Input.Reset();
            Time.t = Time.deltaTime = 0; Time.frameCount = 0;
            Random.rng = new System.Random(0);
            Log.Clear();
        }
    }
}
