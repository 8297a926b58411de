// Stand-in for TMP_Text (TMPro): base of TextMesh Pro text graphics; holds the text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";

        public virtual string text { get => m_text; set => m_text = value; }
    }
}
