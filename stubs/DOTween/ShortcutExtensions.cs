// Stand-in for DOTween's UI shortcuts (DG.Tweening): colour and alpha tweens on Graphics, targeting the Graphic.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.To(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration).SetTarget(target);
    }
}
