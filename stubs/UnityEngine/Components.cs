// Stand-in for the Unity engine (not Unity itself): built-in components, input, assets, scenes and settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // anchoredPosition is localPosition's x/y here (no anchor layout).
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        /// <summary>
        /// rect ignores the anchors: its size is always sizeDelta, which in Unity holds only when
        /// anchorMin equals anchorMax.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1024x768 in this stub, whatever the window, unlike Unity, which
        /// reports the real size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    // Orthographic: world = camera position + (screen - centre) * 2 * orthographicSize / Screen.height.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        static Camera s_main;
        // The first active enabled camera, else a new "Main Camera" at (0, 0, -10).
        public static Camera main
        {
            get
            {
                if (s_main && s_main.isActiveAndEnabled) return s_main;
                // No tag is checked, and a camera is created when none is enabled, where Unity
                // wants the MainCamera tag and gives null if no such camera is found.
                s_main = Engine.Live().SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled);
                if (s_main) return s_main;
                var go = new GameObject("Main Camera");
                go.transform.position = new Vector3(0, 0, -10);
                return s_main = go.AddComponent<Camera>();
            }
        }
        float Unit => 2 * orthographicSize / Screen.height;
        /// <summary>
        /// Always orthographic and unrotated here, unlike Unity, which also handles perspective and
        /// a rotated camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var p = transform.position;
            return new Vector3(p.x + (s.x - Screen.width / 2f) * Unit, p.y + (s.y - Screen.height / 2f) * Unit, p.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / Unit + Screen.width / 2f, (w.y - p.y) / Unit + Screen.height / 2f, w.z - p.z);
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // A null camera falls back to Camera.main, where Unity takes null to mean a Screen
            // Space Overlay canvas; the result is always true, with no test against the
            // rectangle's plane.
            worldPoint = (cam ? cam : Camera.main).ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var w);
            localPoint = rect.InverseTransformPoint(w);
            return true;
        }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    // Mouse and keys as fed by Player; a frame's down/up/keys and axis delta are fixed at the frame's start.
    public static class Input
    {
        internal static Vector3 mouse, lastMouse;
        internal static bool held, down, up, pendDown, pendUp;
        internal static Vector2 axis;
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), pendKeys = new HashSet<KeyCode>();
        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 exists here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        // "Mouse X"/"Mouse Y": the mouse's movement in this frame in pixels * 0.1 (Unity's default sensitivity).
        public static float GetAxis(string name) => name == "Mouse X" ? axis.x : name == "Mouse Y" ? axis.y : 0;
        internal static Vector2 MouseWorld => Camera.main.ScreenToWorldPoint(mouse);
        internal static void NextFrame()
        {
            down = pendDown; up = pendUp; pendDown = pendUp = false;
            keys = pendKeys; pendKeys = new HashSet<KeyCode>();
            axis = (mouse - lastMouse) * 0.1f;
            lastMouse = mouse;
        }
        internal static void Reset()
        {
            mouse = lastMouse = Vector3.zero; axis = Vector2.zero;
            held = down = up = pendDown = pendUp = false;
            keys.Clear(); pendKeys.Clear();
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
        /// <summary>
        /// A collider with no shape of its own has zero-size bounds and never contains a point in
        /// this stub.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) => false;
    }

    // size is in the object's local units (default 1x1); bounds and OverlapPoint go through its transform.
    // A box scaled to 0 on x or y has no area: it is hit nowhere.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue);
                foreach (var (sx, sy) in new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) })
                {
                    var p = transform.TransformPoint(new Vector3(offset.x + sx * size.x / 2, offset.y + sy * size.y / 2));
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
                }
                var z = transform.position.z;
                return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, z), new Vector3(max.x - min.x, max.y - min.y));
            }
        }
        public override bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled || transform.lossyScale.x == 0 || transform.lossyScale.y == 0) return false;
            var p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(p.x - offset.x) <= size.x / 2 && Mathf.Abs(p.y - offset.y) <= size.y / 2;
        }
    }

    public static class Physics2D
    {
        // The nearest (lowest z, then last in the hierarchy) enabled collider under the point.
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D best = null;
            foreach (var c in Engine.Live().SelectMany(g => g.GetComponents<Collider2D>()))
                if (c.OverlapPoint(point) && (best == null || c.transform.position.z <= best.transform.position.z)) best = c;
            return best;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Reads the size from a PNG header.
        public bool LoadImage(byte[] data)
        {
            // Only a PNG is accepted and only its width and height are read; Unity also takes JPG
            // and decodes the pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    // Plays while Play()ed, until Stop() or `duration` seconds (host data) unless `loop`.
    public class ParticleSystem : Component
    {
        public float duration = 1;
        public bool loop;
        float m_start = -1;
        public bool isPlaying => m_start >= 0 && gameObject.activeInHierarchy && (loop || Time.time < m_start + duration);
        public void Play(bool withChildren = true)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.m_start = Time.time;
        }
        public void Stop(bool withChildren = true)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.m_start = -1;
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    // Host data: `states` (state name -> length in seconds) and `defaultState`; the state's time runs while enabled.
    public class Animator : Behaviour
    {
        public Dictionary<string, float> states = new Dictionary<string, float>();
        public string defaultState;
        string m_state;
        float m_time;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            m_state = stateName;
            m_time = normalizedTime * Length;
        }
        float Length => states.TryGetValue(m_state ?? defaultState ?? "", out var l) && l > 0 ? l : 1;
        internal void Advance(float dt) => m_time += dt;
        // Back to the default state's start, as when the Animator is enabled or its object activated.
        internal void Restart() { m_state = null; m_time = 0; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { normalizedTime = m_time / Length };
    }

    public class AudioClip : Object
    {
        internal string path;
        public float length;
    }

    // Plays for the clip's length (or until Stop, when looping); each Play is recorded as "sound <path>".
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        float m_start = -1;
        public bool isPlaying => m_start >= 0 && clip != null && isActiveAndEnabled && (loop || Time.time < m_start + clip.length);
        public void Play()
        {
            if (clip == null) return;
            m_start = Time.time;
            Player.Record("sound " + clip.path);
        }
        public void Stop() => m_start = -1;
    }

    public class ScriptableObject : Object { }

    // Prefabs (a GameObject or a component of its root) come from Player.AddPrefab; AudioClip from Assets/Resources/<path>.wav.
    public static class Resources
    {
        internal static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(AudioClip))
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ".wav");
                // Clips come only from .wav files, where Unity loads other audio formats too; a
                // missing file is cached as null.
                if (!clips.ContainsKey(path)) clips[path] = File.Exists(file) ? LoadWav(file, path) : null;
                return clips[path] as T;
            }
            var g = Player.Template(path);
            return g == null ? null : typeof(T) == typeof(GameObject) ? g as T : g.GetComponent<T>();
        }
        // Length from the WAV header: data size / byte rate.
        static AudioClip LoadWav(string file, string path)
        {
            var b = File.ReadAllBytes(file);
            int byteRate = 0, size = 0;
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(b, i + 16);
                if (id == "data") { size = BitConverter.ToInt32(b, i + 4); break; }
            }
            return new AudioClip { name = Path.GetFileName(path), path = path, length = byteRate > 0 ? (float)size / byteRate : 0 };
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> data = new Dictionary<string, int>();
        /// <summary>
        /// Values live only in memory for this process; Unity keeps them on disk across runs.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => data.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => data[key] = value;
    }

    public static class Application
    {
        static string s_root;
        // The repo folder holding Assets/, found upwards from the current and the program's directories.
        static string Root => s_root ??= new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }
            .Select(Up).FirstOrDefault(d => d != null) ?? Directory.GetCurrentDirectory();
        static string Up(string d)
        {
            for (var dir = new DirectoryInfo(d); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets"))) return dir.FullName;
            return null;
        }
        public static string dataPath => Path.Combine(Root, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Neither opens a link nor exits: both only print, while Unity opens the URL or closes the
        /// player.
        /// </summary>
        public static void OpenURL(string url) => Player.Print("url " + url);
        public static void Quit() => Player.Print("quit");
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // A load happens at the start of the next Player.Tick.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Player.pendingScene = sceneName;
            return Player.pendingOp = new AsyncOperation();
        }
        public static Scene GetActiveScene() => new Scene { name = Player.activeScene };
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
