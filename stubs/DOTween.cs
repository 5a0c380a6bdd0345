// Stand-in for DOTween (DG.Tweening): DOScale on a Transform and DOFade on a SpriteRenderer or a
// Material move their value linearly over the duration, frame by frame, then call OnComplete.
// A duration of 0 applies the value at once. A tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal static readonly List<Tweener> all = new List<Tweener>();
        readonly UnityEngine.Object target;
        readonly float duration;
        readonly Action<float> apply;
        float elapsed;
        Action onComplete;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            if (duration <= 0) apply(1);
            all.Add(this);
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal static void Tick()
        {
            foreach (Tweener t in all.ToList())
            {
                if (t.target == null) { all.Remove(t); continue; }
                t.elapsed += Time.deltaTime;
                float k = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                try
                {
                    t.apply(k);
                    if (k < 1) continue;
                    all.Remove(t);
                    t.onComplete?.Invoke();
                }
                catch (Exception e) { all.Remove(t); Debug.LogError(e); }
            }
        }

        internal static Tweener Fade(UnityEngine.Object target, Func<Color> get, Action<Color> set, float to, float duration)
        {
            float from = get().a;
            return new Tweener(target, duration, k => { Color c = get(); c.a = from + (to - from) * k; set(c); });
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// These tweens move linearly, and so do the fades; DOTween's default ease is OutQuad,
        /// under which a real tween moves faster at first and slows toward the end value.
        /// </summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tweener(target, duration, k => target.localScale = Vector3.Lerp(from, endValue, k));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Tweener.Fade(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Tweener.Fade(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
