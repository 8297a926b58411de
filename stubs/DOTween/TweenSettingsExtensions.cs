// Stand-in for TweenSettingsExtensions (DG.Tweening): chained tween settings.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // As DOTween: -1 loops forever, 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }
    }
}
