// Stand-in for SphereCollider (UnityEngine): sphere scaled by the largest lossy scale component.
using System;

namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool TryWorldBounds(out Bounds b)
        {
            float r = WorldRadius;
            b = new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            return true;
        }

        internal override bool RayTest(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float r = WorldRadius;
            Vector3 oc = ray.origin - transform.TransformPoint(center);
            float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r, disc = b * b - c;
            if (c <= 0f || disc < 0f) return false; // starts inside, or misses
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            hit.distance = t;
            hit.point = ray.GetPoint(t);
            hit.normal = (oc + ray.direction * t).normalized;
            hit.collider = this;
            return true;
        }
    }
}
