/*
 * Flashes a ProceduralImage outline by yoyo-tweening its colour to highlightColor and its border
 * width up by widthIncrease and back. Both tweens target the image, so a call made while either
 * tween is still running is ignored.
 */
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
        if (!DOTween.IsTweening(outlineImage))
        {
            // Yoyo loops are played in pairs, so each highlight ends where it began.
            int yoyoLoops = loops < 0 ? loops : System.Math.Max(2, loops + loops % 2);
            // Example: loops 3 gives 4, loops 0 gives 2, and a negative value is passed through
            // unchanged, which DOTween treats as infinite.
            outlineImage.DOColor(highlightColor, duration).SetLoops(yoyoLoops, LoopType.Yoyo).SetTarget(outlineImage);

            float widthIncreaseTo = (outlineImage.BorderWidth + widthIncrease);
            DOTween.To(() => outlineImage.BorderWidth, x => outlineImage.BorderWidth = x, widthIncreaseTo, duration).SetLoops(yoyoLoops, LoopType.Yoyo).SetTarget(outlineImage);
        }
    }
}
