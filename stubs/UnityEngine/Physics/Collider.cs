// Stand-in for Collider (UnityEngine): base collider; world bounds and ray test over a local box.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        // Colliders are Components (not Behaviours) yet have their own enabled flag.
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        // The shape's box in local space (center, size); false when there is no shape.
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
        {
            center = size = Vector3.zero;
            return false;
        }

        internal virtual bool TryWorldBounds(out Bounds b)
        {
            b = default;
            if (!LocalBox(out Vector3 c, out Vector3 s)) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 e = s * 0.5f;
            Vector3 ext = new Vector3(
                Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
            b = new Bounds(m.MultiplyPoint3x4(c), ext * 2f);
            return true;
        }

        // Ray (normalized direction) against the local box as an oriented box, using slab tests in
        // local space. A ray starting inside does not hit, as in Unity.
        internal virtual bool RayTest(Ray ray, out RaycastHit hit)
        {
            hit = default;
            if (!LocalBox(out Vector3 c, out Vector3 s)) return false;
            Matrix4x4 w2l = transform.worldToLocalMatrix;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin) - c, d = w2l.MultiplyVector(ray.direction);
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity, sign = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float e = s[i] * 0.5f;
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (Math.Abs(o[i]) > e) return false;
                    continue;
                }
                float t1 = (-e - o[i]) / d[i], t2 = (e - o[i]) / d[i], sg = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1f; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = sg; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0f) return false;
            // World normal = inverse transpose of the local face normal = a row of worldToLocal.
            hit.normal = new Vector3(w2l[axis, 0], w2l[axis, 1], w2l[axis, 2]).normalized * sign;
            hit.distance = tNear;
            hit.point = ray.GetPoint(tNear);
            hit.collider = this;
            return true;
        }
    }
}
