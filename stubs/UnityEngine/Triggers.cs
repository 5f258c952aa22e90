// Stand-in for Unity's physics trigger events (the rest of physics draws and moves nothing): each
// frame after FixedUpdate, pairs of enabled colliders on active objects where at least one is a
// trigger and one has a Rigidbody, and whose world bounds overlap, get OnTriggerEnter when they
// start overlapping, OnTriggerStay while they do and OnTriggerExit when they stop; 2D colliders likewise.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

        static bool Live(Collider c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        static void TriggerPass()
        {
            var colliders = GameObject.All.ToList().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(Live).ToList();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (ra == rb || a.gameObject == b.gameObject) continue;
                    // Overlap tests world bounds and is exact only for two spheres. Unity tests
                    // the real shapes, so a rotated box or other shape near a trigger can overlap
                    // here where Unity reports none.
                    if (!Overlap(a, b)) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    bool stay = touching.Contains(pair) || touching.Contains(new KeyValuePair<Collider, Collider>(b, a));
                    SendTrigger(a, b, stay ? "OnTriggerStay" : "OnTriggerEnter");
                    SendTrigger(b, a, stay ? "OnTriggerStay" : "OnTriggerEnter");
                }
            foreach (var pair in touching)
            {
                if (now.Contains(pair) || now.Contains(new KeyValuePair<Collider, Collider>(pair.Value, pair.Key))) continue;
                if (!Live(pair.Key) || !Live(pair.Value)) continue;
                SendTrigger(pair.Key, pair.Value, "OnTriggerExit");
                SendTrigger(pair.Value, pair.Key, "OnTriggerExit");
            }
            touching = now;
            TriggerPass2D();
        }

        // The same for 2D colliders (Rigidbody2D, OnTrigger*2D); shapes meet in x and y: two circles by their
        // centres' distance, else by their boxes.
        static HashSet<KeyValuePair<Collider2D, Collider2D>> touching2D = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        static bool Live(Collider2D c) { return !c.destroyed && c.enabled && c.gameObject.activeInHierarchy; }

        static void TriggerPass2D()
        {
            var colliders = GameObject.All.ToList().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(Live).ToList();
            var now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                    var pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    now.Add(pair);
                    string message = touching2D.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    SendTrigger2D(a, b, message);
                    SendTrigger2D(b, a, message);
                }
            foreach (var pair in touching2D)
            {
                if (now.Contains(pair) || !Live(pair.Key) || !Live(pair.Value)) continue;
                SendTrigger2D(pair.Key, pair.Value, "OnTriggerExit2D");
                SendTrigger2D(pair.Value, pair.Key, "OnTriggerExit2D");
            }
            touching2D = now;
        }

        /// <summary>
        /// Two circles are tested exactly. Every other pair is tested by boxes of WorldSize around
        /// WorldCenter, where Unity tests the real 2D shapes.
        /// </summary>
        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 ca = a.WorldCenter, cb = b.WorldCenter;
            var sa = a as CircleCollider2D; var sb = b as CircleCollider2D;
            if (sa != null && sb != null)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (ca.x - cb.x) * (ca.x - cb.x) + (ca.y - cb.y) * (ca.y - cb.y) <= r * r;
            }
            Vector2 ea = a.WorldSize * 0.5f, eb = b.WorldSize * 0.5f;
            return Mathf.Abs(ca.x - cb.x) <= ea.x + eb.x && Mathf.Abs(ca.y - cb.y) <= ea.y + eb.y;
        }

        static bool Overlap(Collider a, Collider b)
        {
            var sa = a as SphereCollider; var sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (sa.bounds.center - sb.bounds.center).sqrMagnitude <= r * r;
            }
            return a.bounds.Intersects(b.bounds);
        }

        static void SendTrigger(Collider self, Collider other, string message) { SendTrigger(self, self.attachedRigidbody, other, message); }

        static void SendTrigger2D(Collider2D self, Collider2D other, string message) { SendTrigger(self, self.attachedRigidbody, other, message); }

        /// <summary>As Unity does, to the collider's object and the object of its Rigidbody; disabled scripts get them too.</summary>
        static void SendTrigger(Component self, Component body, Component other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && !other.destroyed) Call(mb, message, other);
        }
    }
}
