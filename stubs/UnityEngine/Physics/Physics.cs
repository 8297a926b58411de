// Stand-in for Physics (UnityEngine): raycasts and trigger contacts (no dynamics).
using System.Collections.Generic;
using Pairs = System.Collections.Generic.Dictionary<(int, int), (UnityEngine.Collider, UnityEngine.Collider)>;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Touching pairs of the last step, keyed by both instance ids (lower first).
        static Pairs pairs = new Pairs();

        internal static void Reset() => pairs.Clear();

        static List<Collider> Enabled()
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        // Triggers are hit too, as Unity's default.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits.ToArray();
            foreach (Collider c in Enabled())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.RayTest(ray, out RaycastHit h) && h.distance <= maxDistance)
                    hits.Add(h);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance)); // nearest first
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        // One fixed step: pairs with a trigger whose world bounds overlap touch. New pairs get
        // OnTriggerEnter, continuing ones OnTriggerStay, pairs gone (or a side disabled, inactive or
        // destroyed) OnTriggerExit.
        internal static void Simulate(float dt)
        {
            List<Collider> cols = Enabled();
            Bounds[] bounds = new Bounds[cols.Count];
            bool[] shaped = new bool[cols.Count];
            Rigidbody[] bodies = new Rigidbody[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                shaped[i] = cols[i].TryWorldBounds(out bounds[i]);
                bodies[i] = cols[i].attachedRigidbody;
            }

            Pairs now = new Pairs();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Colliders of one object or of one rigidbody (a compound body) never touch.
                    if (!(a.isTrigger || b.isTrigger) || !shaped[i] || !shaped[j] || a.gameObject == b.gameObject ||
                        (bodies[i] != null && bodies[i] == bodies[j]) || !bounds[i].Intersects(bounds[j]))
                        continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    now[ia < ib ? (ia, ib) : (ib, ia)] = ia < ib ? (a, b) : (b, a);
                }

            Pairs last = pairs;
            pairs = now;
            foreach (var p in last)
                if (!now.ContainsKey(p.Key)) Deliver("OnTriggerExit", p.Value.Item1, p.Value.Item2);
            foreach (var p in now)
                Deliver(last.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter", p.Value.Item1, p.Value.Item2);
        }

        static void Deliver(string message, Collider a, Collider b)
        {
            Send(message, a, b);
            Send(message, b, a);
        }

        // To the collider's object and, when its rigidbody sits on another object, to that one too.
        // Destroyed or inactive receivers are skipped.
        static void Send(string message, Collider to, Collider other)
        {
            if (to == null || !to.gameObject.activeInHierarchy) return;
            GameObject go = to.gameObject;
            Rigidbody rb = to.attachedRigidbody;
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
                rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
