// Stand-in for the Unity engine (UnityEngine): 2D colliders, point tests and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 s = transform.lossyScale;
            if (s.x == 0 || s.y == 0) return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(local.x, local.y));
        }

        internal abstract bool ContainsLocal(Vector2 p);
        internal abstract Rect WorldBox();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool ContainsLocal(Vector2 p) { return p.sqrMagnitude <= radius * radius; }

        internal Vector2 WorldCenter { get { return transform.position; } }
        internal float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
        internal override Rect WorldBox()
        {
            Vector2 c = WorldCenter;
            float r = WorldRadius;
            return new Rect(c.x - r, c.y - r, 2 * r, 2 * r);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool ContainsLocal(Vector2 p) { return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2; }

        // The axis-aligned box around the transformed corners.
        internal override Rect WorldBox()
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector2 corner = new Vector2((i % 2 == 0 ? -1 : 1) * size.x / 2, (i < 2 ? -1 : 1) * size.y / 2);
                Vector3 w = transform.TransformPoint(corner);
                minX = Math.Min(minX, w.x); maxX = Math.Max(maxX, w.x);
                minY = Math.Min(minY, w.y); maxY = Math.Max(maxY, w.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
    }

    public static class Physics2D
    {
        static HashSet<long> touching = new HashSet<long>();

        static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject g in Engine.AllSceneObjects(false))
                foreach (Component c in g.components)
                    if (c is Collider2D && ((Collider2D)c).isActiveAndEnabled) list.Add((Collider2D)c);
            return list;
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            CircleCollider2D ca = a as CircleCollider2D, cb = b as CircleCollider2D;
            if (ca != null && cb != null)
            {
                float r = ca.WorldRadius + cb.WorldRadius;
                return (ca.WorldCenter - cb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (ca != null || cb != null)
            {
                CircleCollider2D c = ca != null ? ca : cb;
                Rect box = (ca != null ? b : a).WorldBox();
                Vector2 center = c.WorldCenter;
                Vector2 nearest = new Vector2(Mathf.Clamp(center.x, box.xMin, box.xMax), Mathf.Clamp(center.y, box.yMin, box.yMax));
                return (nearest - center).sqrMagnitude <= c.WorldRadius * c.WorldRadius;
            }
            // With no circle in the pair, both colliders are tested by their axis-aligned world
            // bounds, so a rotated box counts as touching wherever its bounds do; Unity tests the
            // rotated shapes themselves.
            Rect x = a.WorldBox(), y = b.WorldBox();
            return x.xMin <= y.xMax && y.xMin <= x.xMax && x.yMin <= y.yMax && y.yMin <= x.yMax;
        }

        // Once a frame: OnTriggerEnter2D when two colliders (one a trigger) start to overlap.
        internal static void TriggerPass()
        {
            // Only OnTriggerEnter2D is sent, and no Rigidbody2D is asked for; Unity also sends
            // OnTriggerStay2D and OnTriggerExit2D, and needs a Rigidbody2D on one of the two
            // objects.
            List<Collider2D> cols = LiveColliders();
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> enters = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || (!a.isTrigger && !b.isTrigger) || !Overlaps(a, b)) continue;
                    long key = ((long)Math.Min(a.GetInstanceID(), b.GetInstanceID()) << 32) | (uint)Math.Max(a.GetInstanceID(), b.GetInstanceID());
                    now.Add(key);
                    if (!touching.Contains(key)) enters.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            touching = now;
            foreach (KeyValuePair<Collider2D, Collider2D> p in enters) { Send(p.Key, p.Value, "OnTriggerEnter2D"); Send(p.Value, p.Key, "OnTriggerEnter2D"); }
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (to == null || !to.gameObject.activeInHierarchy) return;
            Engine.SendToObject(to.gameObject, message, other, true);
        }

        internal static void Reset() { touching.Clear(); }
    }
}
