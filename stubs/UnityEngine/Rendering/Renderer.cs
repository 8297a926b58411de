// Stand-in for Renderer (UnityEngine): render settings and materials; material/materials give per-renderer copies.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] ShadowCastingMode m_CastShadows = ShadowCastingMode.On;
        [SerializeField] bool m_ReceiveShadows = true;
        [NonSerialized] List<Material> owned = new List<Material>(); // instances this renderer made

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public ShadowCastingMode shadowCastingMode { get => m_CastShadows; set => m_CastShadows = value; }
        public bool receiveShadows { get => m_ReceiveShadows; set => m_ReceiveShadows = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                return Own(0);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m == null) m = new Material();
            else if (!owned.Contains(m)) m = new Material(m) { name = m.name + " (Instance)" };
            else return m;
            owned.Add(m);
            return m_Materials[i] = m;
        }
    }
}
