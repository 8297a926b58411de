using TMPro;
using UnityEngine;

/// <summary>
/// Shows the last feedback message, coloured by its type.
/// </summary>
public class FeedbackText : MonoBehaviour
{
    public enum FeedbackType { Info, Error }

    public TextMeshProUGUI text;
    public Color infoColor = Color.white;
    public Color errorColor = Color.red;

    public void ShowFeedback(string message, FeedbackType type)
    {
        text.text = message;
        text.color = type == FeedbackType.Error ? errorColor : infoColor;
    }
}
