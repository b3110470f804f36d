// Stand-in for the Unity engine (UnityEngine.Events, UnityEngine.EventSystems): UnityEvent and the pointer handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }

        internal void Add(Delegate d) { if (d != null) calls.Add(d); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke()
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    // Made by the host, which delivers pointer events itself (Host.Click, Host.Drag).
    public class PointerEventData
    {
        /// <summary>
        /// Only the position is carried, unlike Unity's PointerEventData, which is built with an
        /// EventSystem and also carries members such as delta, button and pointerDrag.
        /// </summary>
        public Vector2 position { get; set; }
    }

    // Unity's rule: the nearest object from `target` upwards with an active, enabled handler of that kind gets it.
    internal static class PointerEvents
    {
        internal static GameObject HandlerObject<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = ReferenceEquals(target, null) ? null : target.transform; !ReferenceEquals(t, null); t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        internal static List<T> Handlers<T>(GameObject go)
        {
            List<T> list = new List<T>();
            if (!go || !go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                list.Add((T)(object)c);
            }
            return list;
        }

        internal static GameObject Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call)
        {
            if (!go) return null;
            foreach (T h in Handlers<T>(go))
            {
                try { call(h, data); }
                catch (Exception e) { Engine.LogException(e); }
            }
            return go;
        }

        internal static GameObject Bubble<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            return Execute<T>(HandlerObject<T>(target), data, call);
        }
    }
}
