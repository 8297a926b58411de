using TMPro;
using UnityEngine;

/// <summary>
/// One row of a ListManager, showing its value on its text.
/// </summary>
public class ListItem : MonoBehaviour
{
    public TextMeshProUGUI text;

    public virtual void SetValue(object value)
    {
        text.text = value.ToString();
    }
}
