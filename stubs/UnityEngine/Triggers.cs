// Stand-in for Unity's physics trigger events (the rest of physics draws and moves nothing): each
// frame after FixedUpdate, pairs of enabled colliders on active objects where at least one is a
// trigger and one has a Rigidbody, and whose world bounds overlap, get OnTriggerEnter when they
// start overlapping, OnTriggerStay while they do and OnTriggerExit when they stop.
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

        /// <summary>As Unity does, to the collider's object and the object of its Rigidbody; disabled scripts get them too.</summary>
        static void SendTrigger(Collider self, Collider other, string message)
        {
            var targets = new List<GameObject> { self.gameObject };
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.destroyed && !other.destroyed) Call(mb, message, other);
        }
    }
}
