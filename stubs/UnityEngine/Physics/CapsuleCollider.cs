// Stand-in for CapsuleCollider (UnityEngine): approximated by its local bounding box.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1; // 0 = X, 1 = Y, 2 = Z

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = new Vector3(2f * radius, 2f * radius, 2f * radius);
            s[direction] = Math.Max(height, 2f * radius);
            return true;
        }
    }
}
