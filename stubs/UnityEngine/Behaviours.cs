// Stand-in for the Unity engine (UnityEngine): Behaviour, MonoBehaviour, messages, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a single-threaded object model like Unity's. Enabling a component drives Awake,
    /// OnEnable and OnDisable through RefreshComponent, and messages are found by reflection and
    /// called by name. Frame advances a fixed clock, then runs triggers, Start, Update, coroutines,
    /// LateUpdate, end-of-frame coroutines, a pending scene load and queued destroys, in that
    /// order. BeginHold and EndHold defer activation so that a whole prefab build is refreshed
    /// once, and Reset clears all the shared static state.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Engine.RefreshComponent(this);
            }
        }

        // True once OnEnable has run and until OnDisable.
        public bool isActiveAndEnabled { get { return live && !destroyed; } }

        internal override bool EnabledFlag { get { return enabledField; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException("routine");
            if (!go.activeInHierarchy || go.asset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            Engine.Advance(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.coroutines) if (ReferenceEquals(co.owner, this)) co.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Enumerated as a nested routine: keeps the caller waiting while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int lastFrame = -1;
        internal bool endOfFrame;
        internal double resumeAt = -1;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (endOfFrame) return false;
                if (waitFor != null) return waitFor.done;
                if (resumeAt >= 0) return Engine.time >= resumeAt - 1e-6;
                return true;
            }
        }
    }

    // The engine core: object lists, activation, messages, destroy, instantiate and the frame loop.
    internal static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<GameObject> held = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static int holdDepth;
        internal static int assetDepth;
        internal static GameObject constructingFor;
        internal static bool inFrame;

        internal static int frameCount;
        internal static double time;
        internal static double unscaledTime;
        internal static float deltaTime;
        internal static float timeScale = 1f;
        internal const float FrameTime = 1f / 60f;

        static Dictionary<Type, Dictionary<string, MethodInfo[]>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // ---------------------------------------------------------------- activation

        internal static void BeginHold() { holdDepth++; }
        internal static void EndHold()
        {
            holdDepth--;
            if (holdDepth > 0) return;
            holdDepth = 0;
            while (held.Count > 0)
            {
                GameObject[] list = held.ToArray();
                held.Clear();
                foreach (GameObject g in list) g.heldMark = false;
                foreach (GameObject g in list) if (!g.destroyed) RefreshTree(g);
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            if (g.destroyed || g.asset) return;
            foreach (Component c in g.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in g.tr.children.ToArray()) RefreshTree(child.go);
        }

        internal static void RefreshComponent(Component c)
        {
            GameObject g = c.go;
            if (c.destroyed || c.dying || ReferenceEquals(g, null) || g.asset || c is Transform) return;
            bool active = g.activeInHierarchy && !g.dying;
            bool want = active && c.EnabledFlag;
            if (holdDepth > 0 && (want || (active && !c.awoken)))
            {
                if (!c.live && !g.heldMark) { g.heldMark = true; held.Add(g); }
                if (want) return;
            }
            if (active && !c.awoken && holdDepth == 0)
            {
                c.awoken = true;
                if (c is MonoBehaviour) Call((MonoBehaviour)c, "Awake");
                if (c.destroyed || c.dying) return;
                active = g.activeInHierarchy;
                want = active && c.EnabledFlag;
            }
            if (want && !c.live)
            {
                c.live = true;
                if (c is MonoBehaviour) Call((MonoBehaviour)c, "OnEnable"); else c.EngineEnable();
            }
            else if (!want && c.live)
            {
                c.live = false;
                if (c is MonoBehaviour) Call((MonoBehaviour)c, "OnDisable"); else c.EngineDisable();
            }
            if (!g.activeInHierarchy && c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
        }

        internal static Component AddComponent(GameObject g, Type type, bool withRequirements)
        {
            if (g.destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (type == typeof(Transform)) return g.tr;
            if (type == typeof(RectTransform) || (withRequirements && NeedsRect(type)))
            {
                MakeRect(g);
                if (type == typeof(RectTransform)) return g.tr;
            }
            GameObject saved = constructingFor;
            constructingFor = g;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { constructingFor = saved; }
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour && !g.asset) behaviours.Add((MonoBehaviour)c);
            RefreshComponent(c);
            return c;
        }

        static bool NeedsRect(Type type)
        {
            return typeof(UnityEngine.UI.Graphic).IsAssignableFrom(type) || typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type);
        }

        // Unity swaps the Transform for a RectTransform when a UI component is added.
        internal static void MakeRect(GameObject g)
        {
            if (g.tr is RectTransform) return;
            Transform old = g.tr;
            constructingFor = g;
            RectTransform rt = new RectTransform();
            constructingFor = null;
            rt.go = g;
            rt.localPos = old.localPos;
            rt.localRot = old.localRot;
            rt.localScl = old.localScl;
            rt.parentTr = old.parentTr;
            rt.children = old.children;
            foreach (Transform c in rt.children) c.parentTr = rt;
            if (!ReferenceEquals(old.parentTr, null)) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            g.components[0] = rt;
            g.tr = rt;
            old.destroyed = true;
        }

        // ---------------------------------------------------------------- messages

        // The methods named `name` in the most-derived class declaring one (private ones too).
        static MethodInfo[] Candidates(Type t, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!messageCache.TryGetValue(t, out byName)) { byName = new Dictionary<string, MethodInfo[]>(); messageCache[t] = byName; }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            found = new MethodInfo[0];
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
            {
                List<MethodInfo> list = new List<MethodInfo>();
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                if (list.Count > 0) { found = list.ToArray(); break; }
            }
            byName[name] = found;
            return found;
        }

        internal static MethodInfo FindMessage(Type t, string name, object arg, bool hasArg)
        {
            MethodInfo none = null;
            foreach (MethodInfo m in Candidates(t, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; continue; }
                if (!hasArg) continue;
                Type pt = ps[0].ParameterType;
                if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) return m;
            }
            return none;
        }

        internal static bool Call(MonoBehaviour mb, string name) { return Call(mb, name, null, false); }

        internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = FindMessage(mb.GetType(), name, arg, hasArg);
            if (m == null) return false;
            object result = null;
            try { result = m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.destroyed) mb.StartCoroutine(routine);
            return true;
        }

        internal static void LogException(Exception e) { Host.Print("[error] " + e); }

        // Calls the method on every MonoBehaviour of g; true when at least one had it.
        internal static bool SendToObject(GameObject g, string name, object arg, bool hasArg)
        {
            bool any = false;
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.dying) continue;
                if (Call(mb, name, arg, hasArg)) any = true;
            }
            return any;
        }

        // ---------------------------------------------------------------- coroutines

        internal static void Advance(Coroutine co)
        {
            co.lastFrame = frameCount;
            co.endOfFrame = false;
            co.waitFor = null;
            co.resumeAt = -1;
            while (!co.done)
            {
                if (!Object.IsAlive(co.owner) || co.owner.dying || !co.owner.go.activeInHierarchy) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; LogException(e); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                object cur = top.Current;
                if (cur == null) return;
                if (cur is WaitForSeconds) { co.resumeAt = time + ((WaitForSeconds)cur).seconds; return; }
                if (cur is WaitForEndOfFrame) { co.endOfFrame = true; return; }
                if (cur is Coroutine) { co.waitFor = (Coroutine)cur; return; }
                if (cur is IEnumerator) { co.stack.Push((IEnumerator)cur); continue; }
                // Any other yielded object only resumes the coroutine next frame, unlike Unity,
                // where for instance an AsyncOperation keeps the coroutine waiting until it
                // completes.
                return;
            }
        }

        static void RunCoroutines(bool endOfFramePass)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (endOfFramePass) { if (co.endOfFrame) Advance(co); continue; }
                if (co.lastFrame == frameCount) continue;
                if (co.Ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj)
        {
            if (Object.IsAlive(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj.dying) return;
            GameObject g = obj as GameObject;
            if (!ReferenceEquals(g, null)) { DestroyObject(g); return; }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                c.dying = true;
                DisableAndDestroy(c);
                c.go.components.Remove(c);
                c.destroyed = true;
                return;
            }
            obj.destroyed = true;
        }

        static void DisableAndDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (c.live)
            {
                c.live = false;
                if (mb != null) Call(mb, "OnDisable"); else c.EngineDisable();
            }
            if (mb != null)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy");
            }
        }

        static void DestroyObject(GameObject g)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(g, tree);
            foreach (GameObject x in tree) x.dying = true;
            foreach (GameObject x in tree)
                foreach (Component c in x.components.ToArray())
                    if (c.live)
                    {
                        c.live = false;
                        if (c is MonoBehaviour) Call((MonoBehaviour)c, "OnDisable"); else c.EngineDisable();
                    }
            foreach (GameObject x in tree)
                foreach (Component c in x.components.ToArray())
                {
                    c.dying = true;
                    DisableAndDestroy(c);
                }
            Transform p = g.tr.parentTr;
            if (ReferenceEquals(p, null)) roots.Remove(g); else p.children.Remove(g.tr);
            foreach (GameObject x in tree)
            {
                foreach (Component c in x.components) c.destroyed = true;
                x.destroyed = true;
            }
        }

        static void Collect(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (Transform c in g.tr.children.ToArray()) Collect(c.go, list);
        }

        static void RunDestroyQueue()
        {
            Object[] due = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in due) DestroyNow(o);
        }

        // ---------------------------------------------------------------- queries

        internal static List<GameObject> AllSceneObjects(bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) Walk(r, includeInactive, list);
            return list;
        }

        static void Walk(GameObject g, bool includeInactive, List<GameObject> list)
        {
            if (g.destroyed || (!includeInactive && !g.activeSelf)) return;
            list.Add(g);
            foreach (Transform c in g.tr.children) Walk(c.go, includeInactive, list);
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject g in AllSceneObjects(false))
            {
                if (type.IsInstanceOfType(g)) { list.Add(g); continue; }
                foreach (Component c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool placed, Vector3 pos, Quaternion rot)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (ReferenceEquals(srcGo, null) && original is Component) srcGo = ((Component)original).go;
            if (ReferenceEquals(srcGo, null) || !srcGo.asset || srcGo.prefabName == null)
                throw new NotSupportedException("Instantiate copies only prefabs loaded from Resources.");

            BeginHold();
            try
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                // The copy is rebuilt from the prefab by name rather than cloned, so fields
                // changed on the source after it was loaded are not carried over, unlike Unity,
                // which clones the object as it stands at the call.
                GameObject copy = Resources.BuildPrefab(srcGo.prefabName, false);
                MapByPosition(srcGo, copy, map);
                copy.name = srcGo.name + "(Clone)";
                if (!ReferenceEquals(parent, null)) copy.tr.SetParent(parent, worldStays);
                if (placed) { copy.tr.rotation = rot; copy.tr.position = pos; }
                Object result;
                if (!map.TryGetValue(original, out result)) result = original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
                return result;
            }
            finally { EndHold(); }
        }

        // Pairs the asset's objects and components with those of a fresh build of the same prefab.
        static void MapByPosition(GameObject src, GameObject dst, Dictionary<Object, Object> map)
        {
            map[src] = dst;
            for (int i = 0; i < src.components.Count; i++)
            {
                Component c = src.components[i];
                int nth = 0;
                for (int j = 0; j < i; j++) if (src.components[j].GetType() == c.GetType()) nth++;
                foreach (Component d in dst.components)
                    if (d.GetType() == c.GetType() && nth-- == 0) { map[c] = d; break; }
            }
            for (int i = 0; i < src.tr.children.Count && i < dst.tr.children.Count; i++)
                MapByPosition(src.tr.children[i].go, dst.tr.children[i].go, map);
        }

        // ---------------------------------------------------------------- frame loop

        internal static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("A frame is already running");
            inFrame = true;
            try
            {
                frameCount++;
                // Each frame adds a fixed 1/60 s times timeScale, unlike Unity, where deltaTime
                // follows the real time the frame took. For example, three frames at timeScale 0.5
                // advance time by 0.025 s.
                deltaTime = FrameTime * timeScale;
                time += deltaTime;
                unscaledTime += FrameTime;

                // No FixedUpdate message is ever sent, unlike Unity, which calls FixedUpdate on
                // its physics step; only this trigger pass stands in for physics.
                Physics2D.TriggerPass();

                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.destroyed || mb.dying || !mb.live || mb.started) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
                UpdatePass("Update");
                RunCoroutines(false);
                UpdatePass("LateUpdate");
                RunCoroutines(true);
                UnityEngine.SceneManagement.SceneManager.RunPendingLoad();
                RunDestroyQueue();
                behaviours.RemoveAll(b => b.destroyed);
            }
            finally
            {
                Input.EndFrame();
                inFrame = false;
            }
        }

        static void UpdatePass(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || mb.dying || !mb.live || !mb.started) continue;
                if (Candidates(mb.GetType(), message).Length == 0) continue;
                Call(mb, message);
            }
        }

        internal static void DestroyAll(bool keepDontDestroy)
        {
            for (int round = 0; round < 10; round++)
            {
                List<GameObject> victims = roots.FindAll(g => !(keepDontDestroy && g.dontDestroy));
                if (victims.Count == 0) break;
                foreach (GameObject g in victims) DestroyNow(g);
            }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done || !Object.IsAlive(c.owner));
        }

        internal static void Reset()
        {
            DestroyAll(false);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            held.Clear();
            destroyQueue.Clear();
            holdDepth = 0;
            assetDepth = 0;
            frameCount = 0;
            time = 0;
            unscaledTime = 0;
            deltaTime = 0;
            timeScale = 1f;
        }
    }
}
