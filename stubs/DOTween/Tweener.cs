// Stand-in for Tweener (DG.Tweening): a tween of one value from its start to an end value.
using System;

namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly T end;
        readonly Func<T, T, float, T> lerp;
        T start;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup() => start = getter();

        internal override void Set(float p) => setter(lerp(start, end, p));
    }
}
