// Stand-in for DOTween's UI shortcuts (DG.Tweening): colour tweens on Graphics, targeting the Graphic.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
    }
}
