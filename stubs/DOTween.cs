// Stand-in for DOTween (DG.Tweening): the tweens src/ starts. Each takes its start value on its first
// frame, as DOTween does, and Engine steps it every frame until it ends and runs its OnComplete.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { OutQuad, OutBounce }
    public enum AxisConstraint { None, X, Y }

    public class Tweener
    {
        readonly float duration;
        readonly Func<bool, Action<float>> begin;
        Action<float> apply;
        float elapsed;
        bool relative;
        Ease ease;
        Action complete;

        /// <summary>begin takes the relative flag and returns what sets the value at an eased 0..1.</summary>
        internal Tweener(float duration, Func<bool, Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            Engine.tweens.Add(this);
        }

        public Tweener SetRelative() { relative = true; return this; }
        public Tweener SetEase(Ease value) { ease = value; return this; }
        public Tweener OnComplete(Action action) { complete = action; return this; }

        internal bool Advance(float dt)
        {
            apply ??= begin(relative);
            elapsed += dt;
            float t = duration > 0 ? Math.Min(1, elapsed / duration) : 1;
            apply(ease == Ease.OutBounce ? Bounce(t) : 1 - (1 - t) * (1 - t));
            if (t < 1)
                return false;
            complete?.Invoke();
            return true;
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f)
                return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f)
                return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// The relative flag is ignored, so SetRelative does nothing here; DOTween would end at the
        /// start value plus endValue.
        /// </summary>
        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration) =>
            new Tweener(duration, relative => k => setter(startValue + (endValue - startValue) * k));
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end) =>
            new Tweener(duration, relative =>
            {
                Vector3 a = get(), b = relative ? a + end(a) : end(a);
                return k => set(a + (b - a) * k);
            });

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Vector(duration, () => t.localPosition, v => t.localPosition = v, a => endValue);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            new Tweener(duration, relative =>
            {
                float a = t.localPosition.y, b = relative ? a + endValue : endValue;
                return k => t.localPosition = new Vector3(t.localPosition.x, a + (b - a) * k, t.localPosition.z);
            });

        /// <summary>
        /// Euler angles are blended directly, so 350 to 10 turns 340 degrees back; DOTween's
        /// default mode takes the shorter turn.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            Vector(duration, () => t.localEulerAngles, v => t.localEulerAngles = v, a => endValue);

        /// <summary>Turns toward a world point; an axis constraint keeps the other angles.</summary>
        public static Tweener DOLookAt(this Transform t, Vector3 towards, float duration, AxisConstraint axisConstraint) =>
            Vector(duration, () => t.localEulerAngles, v => t.localEulerAngles = v, a =>
            {
                // Angles come from the world direction but are set as local ones; DOTween turns
                // the world rotation, so a turned parent changes the result.
                Vector3 d = towards - t.position;
                float flat = (float)Math.Sqrt(d.x * d.x + d.z * d.z);
                if (axisConstraint != AxisConstraint.Y)
                    a.x = (float)(-Math.Atan2(d.y, axisConstraint == AxisConstraint.X ? d.z : flat) * 180 / Math.PI);
                if (axisConstraint != AxisConstraint.X)
                    a.y = (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI);
                return a;
            });

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            new Tweener(duration, relative =>
            {
                Color a = g.color;
                return k => g.color = Color.Lerp(a, endValue, k);
            });
    }
}
