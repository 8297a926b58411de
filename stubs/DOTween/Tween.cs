// Stand-in for Tween (DG.Tweening): a running animation advanced by DOTween.ManualUpdate.
using System;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        public object target;
        public bool active { get; internal set; } = true;

        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        float elapsed;
        bool started;

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Finish();
            active = false;
        }

        internal void Update(float dt)
        {
            if (!active) return;
            if (target is UnityEngine.Object o && o == null) { active = false; return; }
            try
            {
                if (!started) { started = true; Startup(); }
                elapsed += dt;
                float pos = duration > 0f ? elapsed / duration : float.MaxValue;
                if (loops > 0 && pos >= loops) { Finish(); active = false; return; }
                int k = (int)Math.Min(pos, int.MaxValue - 1);
                Apply(k, pos - k);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                active = false;
            }
        }

        void Finish()
        {
            if (!started) { started = true; Startup(); }
            Apply(Math.Max(loops, 1) - 1, 1f);
        }

        // Sets the value for time t (0..1) of loop k: Yoyo plays odd loops backwards, Incremental adds a span per loop.
        void Apply(int k, float t)
        {
            float e = loopType == LoopType.Yoyo && k % 2 == 1 ? 1f - t : t;
            Set(loopType == LoopType.Incremental ? k + e : e);
        }

        // Reads the start value through the getter.
        internal abstract void Startup();

        // Sets start + (end - start) * p through the setter.
        internal abstract void Set(float p);
    }
}
