using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short flashes that draw the eye to a UI element: its colour goes to highlightColor and back.
/// </summary>
public static class CustomTweeners
{
    static readonly Color highlightColor = Color.red;
    const float duration = 0.2f;

    public static void HighlightInputField(TMP_InputField inputField)
    {
        HighlightImage(inputField.GetComponent<Image>());
    }

    /// <summary>
    /// Skipped while a flash of the same image runs, so flashes do not stack.
    /// </summary>
    public static void HighlightImage(Image image)
    {
        if (image == null || DOTween.IsTweening(image))
        {
            return;
        }
        image.DOColor(highlightColor, duration).SetLoops(2, LoopType.Yoyo).SetTarget(image);
    }
}
