// Stand-in for LineRenderer (UnityEngine): line points and width.
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public float startWidth = 1f;

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public Vector3 GetPosition(int index) => m_Positions[index];

        // As Unity: sets up to positionCount points, the count does not change.
        public void SetPositions(Vector3[] positions) =>
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
    }
}
