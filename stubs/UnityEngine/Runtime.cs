// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): audio, particles, renderers, assets,
// camera, time, input, application, debug, PlayerPrefs, Resources and scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27, A = 97, Q = 113, W = 119
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    // ---------------------------------------------------------------- assets

    public class AudioClip : Object
    {
        internal float lengthField;

        public float length { get { return lengthField; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.lengthField = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return c;
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped and the texture keeps no size, while Unity's Texture2D
        /// reports them through its width and height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        string content;

        public TextAsset(string text) { content = text ?? ""; }

        public override string ToString() { return content; }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    // ---------------------------------------------------------------- components

    public class Renderer : Component
    {
        [SerializeField] bool enabledField = true;

        public bool enabled { get { return enabledField; } set { enabledField = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;

        [NonSerialized] bool playing;
        [NonSerialized] double startedAt;
        [NonSerialized] double oneShotsEnd = -1;
        [NonSerialized] AudioClip lastOneShot;

        bool MainPlaying
        {
            get { return playing && clip != null && (loop || Engine.unscaledTime - startedAt < clip.length - 1e-9); }
        }

        // Until stopped, or until the clip's length has passed (unscaled time) when it does not loop.
        public bool isPlaying { get { return MainPlaying || Engine.unscaledTime < oneShotsEnd - 1e-9; } }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startedAt = Engine.unscaledTime;
            Host.Print("[audio] play " + clip.name);
        }

        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            lastOneShot = c;
            oneShotsEnd = Math.Max(oneShotsEnd, Engine.unscaledTime + c.length);
            Host.Print("[audio] play " + c.name);
        }

        public void Stop()
        {
            bool was = isPlaying;
            AudioClip named = MainPlaying ? clip : lastOneShot;
            playing = false;
            oneShotsEnd = -1;
            if (was) Host.Print("[audio] stop " + (named != null ? named.name : ""));
        }

        internal override void EngineEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineDisable() { playing = false; oneShotsEnd = -1; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;

        // Children's systems too, as Unity's Play() and Stop() do.
        public void Play()
        {
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (ps.playing) continue;
                ps.playing = true;
                Host.Print("[particle] play " + ps.name);
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ps.playing) continue;
                ps.playing = false;
                Host.Print("[particle] stop " + ps.name);
            }
        }
    }

    // Screen and world are the same plane, one to one.
    public class Camera : Behaviour
    {
        static Camera mainCam;

        // The first enabled camera tagged "MainCamera"; one is created when there is none.
        public static Camera main
        {
            get
            {
                if (mainCam != null && mainCam.enabled && mainCam.gameObject.activeInHierarchy && mainCam.CompareTag("MainCamera")) return mainCam;
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) { mainCam = c; return c; }
                }
                // Unity returns null when no enabled camera is tagged MainCamera; here a new
                // tagged camera is built instead.
                int savedAsset = Engine.assetDepth;
                Engine.assetDepth = 0;
                GameObject g = new GameObject("Main Camera");
                Engine.assetDepth = savedAsset;
                g.tag = "MainCamera";
                mainCam = g.AddComponent<Camera>();
                return mainCam;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, 0); }

        internal static void ResetMain() { mainCam = null; }
    }

    // ---------------------------------------------------------------- static services

    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime * Engine.timeScale; } }
        public static float timeScale
        {
            get { return Engine.timeScale; }
            set { Engine.timeScale = Math.Max(0f, value); }
        }
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool[] mouseHeld = new bool[3];
        internal static Vector3 mouse;

        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouseHeld[button]; }

        internal static void EndFrame()
        {
            keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(mouseHeld, 0, 3);
            mouse = Vector3.zero;
            multiTouchEnabled = false;
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always LinuxPlayer, whatever machine runs it; Unity reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>
        /// Only prints the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Host.Print("[open] " + url); }
        /// <summary>
        /// Only prints and sets Host.quit, so the process keeps running, where Unity closes the
        /// player outside the editor.
        /// </summary>
        public static void Quit() { Host.Print("[quit]"); Host.quit = true; }
    }

    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Host.Print("[log] " + Text(message)); }
        public static void LogWarning(object message) { Host.Print("[warning] " + Text(message)); }
        public static void LogError(object message) { Host.Print("[error] " + Text(message)); }
    }

    // In memory, for the process (Host.Reset clears it).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteAll() { prefs.Clear(); }
        /// <summary>
        /// Does nothing, since the keys live only in memory; Unity writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    // Registered prefabs (built once into an inactive asset), registered assets, else blank placeholder art.
    public static class Resources
    {
        static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static Dictionary<string, GameObject> prefabAssets = new Dictionary<string, GameObject>();
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (assets.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) return asset;
            if (prefabs.ContainsKey(path))
            {
                GameObject g = PrefabAsset(path);
                if (type.IsAssignableFrom(typeof(GameObject))) return g;
                if (typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
                return null;
            }
            // From here a path with no registered asset or prefab still yields a blank clip,
            // sprite or texture, cached per type and path; Unity's Resources.Load returns null for
            // a path it does not find.
            if (type == typeof(Object)) type = typeof(AudioClip);
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type != typeof(AudioClip) && type != typeof(Sprite) && type != typeof(Texture2D)) return null;
            string key = type.Name + ":" + path;
            if (!placeholders.TryGetValue(key, out asset))
            {
                asset = MakePlaceholder(type, path);
                placeholders[key] = asset;
            }
            return asset;
        }

        static Object MakePlaceholder(Type type, string path)
        {
            if (type == typeof(AudioClip)) { AudioClip c = new AudioClip(); c.name = path; return c; }
            if (type == typeof(Texture2D)) { Texture2D tex = new Texture2D(100, 100); tex.name = path; return tex; }
            Sprite s = new Sprite();
            s.name = path;
            return s;
        }

        static GameObject PrefabAsset(string name)
        {
            GameObject g;
            if (prefabAssets.TryGetValue(name, out g) && !g.destroyed) return g;
            g = BuildPrefab(name, true);
            prefabAssets[name] = g;
            return g;
        }

        internal static GameObject BuildPrefab(string name, bool asAsset)
        {
            if (asAsset) Engine.assetDepth++;
            GameObject g;
            try { g = prefabs[name](); }
            finally { if (asAsset) Engine.assetDepth--; }
            if (g == null) throw new InvalidOperationException("The builder of prefab '" + name + "' returned no GameObject");
            if (asAsset) g.prefabName = name;
            return g;
        }

        internal static void RegisterPrefab(string name, Func<GameObject> build) { prefabs[name] = build; prefabAssets.Remove(name); }
        internal static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

        internal static void Reset()
        {
            prefabs.Clear();
            prefabAssets.Clear();
            assets.Clear();
            placeholders.Clear();
        }
    }

    // Off Android the Java bridge cannot be reached.
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            throw new InvalidOperationException("AndroidJavaObject " + className + "." + fieldName + ": not running on Android");
        }

        public void Dispose() { }
    }

}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
    }

    // Loading (at the end of the frame) destroys all but DontDestroyOnLoad objects and runs the registered builder.
    public static class SceneManager
    {
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active = "";
        static string pending;

        public static Scene GetActiveScene() { return new Scene(active); }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        internal static void RunPendingLoad()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            LoadNow(name);
        }

        internal static void LoadNow(string name)
        {
            // An unregistered name still destroys the objects and becomes the active scene, with
            // nothing built; Unity refuses to load a scene missing from the build settings and
            // keeps the current one.
            Engine.DestroyAll(true);
            active = name;
            Host.Print("[scene] " + name);
            Action build;
            if (scenes.TryGetValue(name, out build)) Host.Build(build);
        }

        internal static void Register(string name, Action build) { scenes[name] = build; }

        internal static void Reset()
        {
            scenes.Clear();
            active = "";
            pending = null;
        }
    }
}
