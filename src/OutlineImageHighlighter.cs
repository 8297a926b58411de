using DG.Tweening;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public class OutlineImageHighlighter : MonoBehaviour
{
    public ProceduralImage outlineImage;
    public Color highlightColor;
    public float duration = 0.25f;
    public float widthIncrease = 2f;
    public int loops;

    public void Highlight()
    {
        // Skipped while tweens targeting outlineImage still run, so widths do not stack. Example:
        // width 3 with widthIncrease 2 tweens to 5 and back.
        if (!DOTween.IsTweening(outlineImage))
        {
            outlineImage.DOColor(highlightColor, duration).SetLoops(loops, LoopType.Yoyo).SetTarget(outlineImage);

            float widthIncreaseTo = (outlineImage.BorderWidth + widthIncrease);
            DOTween.To(() => outlineImage.BorderWidth, x => outlineImage.BorderWidth = x, widthIncreaseTo, duration).SetLoops(loops, LoopType.Yoyo).SetTarget(outlineImage);
        }
    }
}
