// Stand-in for LineRenderer (UnityEngine): line points, widths and colours.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public Vector3 GetPosition(int index) => m_Positions[index];

        // As Unity: sets up to positionCount points, the count does not change.
        public void SetPositions(Vector3[] positions) =>
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));

        internal override Vector3[] WorldPoints() =>
            useWorldSpace ? (Vector3[])m_Positions.Clone() : Array.ConvertAll(m_Positions, p => transform.TransformPoint(p));
    }
}
