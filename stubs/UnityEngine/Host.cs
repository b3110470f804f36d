// Stand-in for the Unity engine (UnityEngine): the host's side, standing in for the player loop, the editor's scenes
// and prefabs, and the EventSystem's input: register scenes and prefabs, build objects, run frames, keys, taps, drags.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static List<string> Lines = new List<string>();
        public static bool quit;

        public static void Print(string line)
        {
            Lines.Add(line);
            Console.Out.WriteLine(line);
        }

        public static void Reset()
        {
            Engine.Reset();
            Physics2D.Reset();
            Resources.Reset();
            SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Camera.ResetMain();
            AudioListener.volume = 1f;
            Application.targetFrameRate = -1;
            Random.InitState(0);
            quit = false;
            Lines.Clear();
        }

        public static void RegisterScene(string name, Action build) { SceneManager.Register(name, build); }
        public static void RegisterPrefab(string name, Func<GameObject> build) { Resources.RegisterPrefab(name, build); }

        // Not in the contract: anything else Resources.Load(path) should return (a TextAsset, an AudioClip with a length).
        public static void RegisterAsset(string path, Object asset) { Resources.RegisterAsset(path, asset); }

        // Not in the contract: loads a scene at once (SceneManager.LoadScene waits for the end of the next frame).
        public static void LoadScene(string name)
        {
            if (Engine.inFrame) SceneManager.LoadScene(name);
            else SceneManager.LoadNow(name);
        }

        // Awake/OnEnable of what build creates (or activates) wait until it returns, as after a scene load.
        public static void Build(Action build)
        {
            Engine.BeginHold();
            try { build(); }
            finally { Engine.EndHold(); }
        }

        public static void Step() { Engine.Frame(); }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 1e-3);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Key(KeyCode key)
        {
            Input.keysDown.Add(key);
            Step();
        }

        // "Root/Child/Grandchild" from the scene roots, inactive objects too; null when missing.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new char[] { '/' }, 2);
            foreach (GameObject root in Engine.roots.ToArray())
            {
                if (root.destroyed || root.name != parts[0]) continue;
                if (parts.Length == 1) return root;
                Transform t = root.transform.Find(parts[1]);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        static GameObject Require(string path)
        {
            GameObject go = Find(path);
            if (go == null) throw new ArgumentException("Host: no object at '" + path + "'");
            return go;
        }

        public static void Click(string path) { Click(Require(path)); }

        // Pointer down, up and click at the object's position, each to the nearest handler from it upwards; then a frame.
        public static void Click(GameObject go)
        {
            if (go == null) throw new ArgumentNullException("go");
            Vector3 p = go.transform.position;
            Vector2 pos = new Vector2(p.x, p.y);
            Input.mouse = new Vector3(p.x, p.y, 0);
            PointerEventData e = new PointerEventData();
            e.position = pos;
            PointerEvents.Bubble<IPointerDownHandler>(go, e, (h, d) => h.OnPointerDown(d));
            PointerEvents.Bubble<IPointerUpHandler>(go, e, (h, d) => h.OnPointerUp(d));
            PointerEvents.Bubble<IPointerClickHandler>(go, e, (h, d) => h.OnPointerClick(d));
            Step();
        }

        // Mouse down at the object; PointerDown, BeginDrag; a Drag event and a frame for each 1/60 s with the mouse moving
        // in a straight line to worldTo; mouse up, EndDrag, PointerUp and one more frame.
        public static void Drag(GameObject go, Vector3 worldTo, float seconds = 0.5f)
        {
            if (go == null) throw new ArgumentNullException("go");
            Vector3 p = go.transform.position;
            Vector2 start = new Vector2(p.x, p.y);
            Vector2 end = new Vector2(worldTo.x, worldTo.y);
            Input.mouse = new Vector3(start.x, start.y, 0);
            Input.mouseHeld[0] = true;
            PointerEventData e = new PointerEventData();
            e.position = start;
            PointerEvents.Bubble<IPointerDownHandler>(go, e, (h, d) => h.OnPointerDown(d));
            GameObject dragGo = PointerEvents.HandlerObject<IDragHandler>(go);
            PointerEvents.Execute<IBeginDragHandler>(dragGo, e, (h, d) => h.OnBeginDrag(d));
            int frames = Math.Max(1, (int)Math.Round(seconds * 60f));
            try
            {
                for (int i = 1; i <= frames; i++)
                {
                    Vector2 pos = Vector2.LerpUnclamped(start, end, (float)i / frames);
                    e.position = pos;
                    Input.mouse = new Vector3(pos.x, pos.y, 0);
                    PointerEvents.Execute<IDragHandler>(dragGo, e, (h, d) => h.OnDrag(d));
                    Step();
                }
                Input.mouseHeld[0] = false;
                PointerEvents.Execute<IEndDragHandler>(dragGo, e, (h, d) => h.OnEndDrag(d));
                PointerEvents.Bubble<IPointerUpHandler>(go, e, (h, d) => h.OnPointerUp(d));
            }
            finally
            {
                Input.mouseHeld[0] = false;
            }
            Step();
        }
    }
}
