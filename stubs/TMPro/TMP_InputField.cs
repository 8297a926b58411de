// Stand-in for TMP_InputField (TMPro): editable text; setting text shows it and raises onValueChanged.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        // As TMP: null becomes "", an unchanged value raises nothing; the placeholder shows while empty.
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (m_TextComponent != null) m_TextComponent.text = value;
                if (m_Placeholder != null) m_Placeholder.enabled = value.Length == 0;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
