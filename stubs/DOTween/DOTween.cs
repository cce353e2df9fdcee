// Stand-in for DOTween: the tween calls that src/ makes. A tween moves its value from where it
// stands when its delay ends to the end value over its duration, eased, then calls OnComplete.
// Tweens run on unscaled time, from a hidden "[DOTween]" object kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these five eases exist here; DOTween defines many more.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        OutQuad,
        OutCubic,
        OutBack
    }

    public class Tween
    {
        internal object id;
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        public Tween SetId(object id)
        {
            this.id = id;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        /// <summary>True runs the tween on unscaled time, as every tween here already runs.</summary>
        public Tween SetUpdate(bool isIndependentUpdate) => this;

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal float Eased(float t)
        {
            float u = 1 - t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1 - u * u * u;
                case Ease.OutBack: return 1 + 2.70158f * -u * u * u + 1.70158f * u * u;
                default: return 1 - u * u;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Add(null, getter, setter, endValue, duration);

        internal static Tween Add(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Add(target, duration, () =>
            {
                float from = getter();
                return t => setter(from + (endValue - from) * t);
            });

        /// <summary>Stops every tween with that id without completing it.</summary>
        public static void Kill(object targetOrId) => tweens.RemoveAll(t => Equals(t.id, targetOrId));

        internal static Tween Add(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            if (!runner)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            var tween = new Tween { target = target, duration = duration, begin = begin };
            tweens.Add(tween);
            return tween;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            foreach (Tween tween in DOTween.tweens.ToArray())
            {
                if (!DOTween.tweens.Contains(tween))
                    continue;
                if (tween.target is not null && !tween.target)
                {
                    DOTween.tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.unscaledDeltaTime;
                if (tween.elapsed < tween.delay)
                    continue;
                tween.apply ??= tween.begin();
                float t = tween.duration > 0 ? Mathf.Clamp01((tween.elapsed - tween.delay) / tween.duration) : 1f;
                tween.apply(tween.Eased(t));
                if (t >= 1f)
                {
                    DOTween.tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }

        void OnDestroy() => DOTween.tweens.Clear();
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Add(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static Tween DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.Add(target, () => target.volume, x => target.volume = x, endValue, duration);

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            Vector(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

        static Tween Vector(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            DOTween.Add(target, duration, () =>
            {
                Vector3 from = getter();
                return t => setter(from + (endValue - from) * t);
            });
    }
}
