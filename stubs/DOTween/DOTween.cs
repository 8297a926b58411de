// Stand-in for DOTween (DG.Tweening): creates tweens and advances them once per engine frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// Interpolates linearly, unlike DOTween, whose tweens ease with OutQuad by default.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(new TweenerCore<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));

        static Tweener Add(Tweener t)
        {
            tweens.Add(t);
            return t;
        }

        /// <summary>
        /// Matches only by target reference; DOTween also matches a tween's id.
        /// </summary>
        public static bool IsTweening(object targetOrId) => tweens.Exists(t => t.active && t.target == targetOrId);

        // Called by the engine loop after LateUpdate.
        internal static void ManualUpdate(float deltaTime)
        {
            // Tweens advance only when the engine loop calls this, whereas DOTween updates its
            // tweens itself every frame.
            foreach (Tween t in tweens.ToArray()) t.Update(deltaTime);
            tweens.RemoveAll(t => !t.active);
        }

        internal static void Reset() => tweens.Clear();
    }
}
