/*
 * Plays named layout states on this RectTransform with DOTween: a clip tweens anchored position
 * and size with its duration, delay and easing, and fades listed CanvasGroups in or out. When
 * duration is zero or less, all of it is applied at once. Every tween is tagged with this object's
 * instance ID, so starting a clip kills whatever the previous one left running. Clips are made by
 * posing the element and pressing the SaveToClip button, and Start can chain restart, showTitle
 * and idle.
 */
using DG.Tweening;
using NaughtyAttributes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RectTransformAnimator : MonoBehaviour
{
    [Serializable]
    public class AnimationClip
    {
        public string name;

        public Vector2 anchorPosition;
        public Vector2 sizeDelta;
        public Ease easing;
        public float duration;
        public float delay;

        /// <summary>
        /// Set only by the constructor; Unity does not save a private field without SerializeField,
        /// so clips loaded with the scene have no owner and PreviewAnimation does nothing for them.
        /// </summary>
        RectTransform owner;

        [Serializable]
        public struct Fade
        {
            public CanvasGroup canvasGroup;

            /// <summary>
            /// When true, Play turns off interactable and blocksRaycasts on the group; when false,
            /// it turns them on.
            /// </summary>
            public bool ignoreInteractions;

            /// <summary>
            /// Zero or less falls back to the clip duration; only this delay applies to the fade,
            /// not the clip's.
            /// </summary>
            public float duration;
            public float delay;
        }

        public Fade[] fadeIN;
        public Fade[] fadeOUT;

        public AnimationClip(Vector2 anchorPosition, Vector2 sizeDelta, float duration, RectTransform owner)
        {
            this.name = "new clip";
            this.anchorPosition = anchorPosition;
            this.sizeDelta = sizeDelta;
            this.duration = duration;
            this.owner = owner;
        }

        public void PreviewAnimation()
        {
            if (owner == null) return;
            owner.anchoredPosition = anchorPosition;
            owner.sizeDelta = sizeDelta;
        }
    }

    public List<AnimationClip> clips = new List<AnimationClip>();
    public bool playOnStart;

    int id;

    void Awake()
    {
        id = gameObject.GetInstanceID();
    }

    void Start()
    {
        if (playOnStart)
        {
            // Play(AnimationClip) returns without calling back on a null clip, so a missing clip
            // name here stops the chain at that step.
            Play(GetClip("restart"), () =>
            {
                Play(GetClip("showTitle"), () =>
                {
                    Play(GetClip("idle"));
                });
            });
        }
    }

    [Button]
    public void SaveToClip()
    {

        var rt = GetComponent<RectTransform>();
        if (rt == null) return;

        // Captures the current pose under the name "new clip" with a default half-second duration.
        clips.Add(new AnimationClip(rt.anchoredPosition, rt.sizeDelta, 0.5f, rt));
    }

    public void Play(string clipName, Action OnComplete = null)
    {
        // Unlike the AnimationClip overload, a missing clip or RectTransform still invokes
        // OnComplete, so chained callers keep going.
        var clip = clips.Find(x => x.name == clipName);
        if (clip == null)
        {
            OnComplete?.Invoke();
            return;
        }

        var rt = GetComponent<RectTransform>();
        if (rt == null)
        {
            OnComplete?.Invoke();
            return;
        }

        // DOTween.Kill without completing drops the previous clip's tweens along with their
        // OnComplete callbacks, so an interrupted chain never resumes.
        DOTween.Kill(id);

        if (clip.duration > 0)
        {
            rt.DOAnchorPos(clip.anchorPosition, clip.duration)
                .SetId(id)
                .SetDelay(clip.delay)
                .SetEase(clip.easing);

            rt.DOSizeDelta(clip.sizeDelta, clip.duration)
                .SetId(id)
                .SetDelay(clip.delay)
                .SetEase(clip.easing)
                .OnComplete(() =>
                {
                    // Only the size tween carries the callback; it shares duration, delay and ease
                    // with the position tween, so both end together, and fades do not hold it
                    // back.
                    OnComplete?.Invoke();
                });

            //Apply fade in
            foreach (var fade in clip.fadeIN)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.blocksRaycasts = !fade.ignoreInteractions;
                // Alpha is set to the start value at once, so the group stays hidden through the
                // fade delay instead of showing its old alpha.
                fade.canvasGroup.alpha = 0;

                float fadeDuration = fade.duration > 0 ? fade.duration : clip.duration;

                fade.canvasGroup.DOFade(1, fadeDuration)
                    .SetId(id)
                    .SetDelay(fade.delay);
            }

            //Apply fade out
            foreach (var fade in clip.fadeOUT)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.blocksRaycasts = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 1;

                float fadeDuration = fade.duration > 0 ? fade.duration : clip.duration;

                fade.canvasGroup.DOFade(0, fadeDuration)
                    .SetId(id)
                    .SetDelay(fade.delay);
            }
        }
        else
        {
            rt.anchoredPosition = clip.anchorPosition;
            rt.sizeDelta = clip.sizeDelta;
            // The callback runs before the fade states below are set, so anything it sets on the
            // same canvas groups is then overwritten.
            OnComplete?.Invoke();

            //Apply fade in
            foreach (var fade in clip.fadeIN)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 1;
            }

            //Apply fade out
            foreach (var fade in clip.fadeOUT)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 0;
            }
        }
    }
    public void Play(AnimationClip clip, Action OnComplete = null)
    {
        if (clip == null) return;

        var rt = GetComponent<RectTransform>();
        if (rt == null) return;

        // Uses the same tween tag as the string overload, so either one cancels the other's
        // running clip.
        DOTween.Kill(id);

        if (clip.duration > 0)
        {
            rt.DOAnchorPos(clip.anchorPosition, clip.duration)
                .SetId(id)
                .SetDelay(clip.delay)
                .SetEase(clip.easing);

            rt.DOSizeDelta(clip.sizeDelta, clip.duration)
                .SetId(id)
                .SetDelay(clip.delay)
                .SetEase(clip.easing)
                .OnComplete(() =>
                {
                    OnComplete?.Invoke();
                });

            //Apply fade in
            foreach (var fade in clip.fadeIN)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.blocksRaycasts = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 0;

                float fadeDuration = fade.duration > 0 ? fade.duration : clip.duration;

                fade.canvasGroup.DOFade(1, fadeDuration)
                    .SetId(id)
                    .SetDelay(fade.delay);
            }

            //Apply fade out
            foreach (var fade in clip.fadeOUT)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.blocksRaycasts = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 1;

                float fadeDuration = fade.duration > 0 ? fade.duration : clip.duration;

                fade.canvasGroup.DOFade(0, fadeDuration)
                    .SetId(id)
                    .SetDelay(fade.delay);
            }
        }
        else
        {
            rt.anchoredPosition = clip.anchorPosition;
            rt.sizeDelta = clip.sizeDelta;
            OnComplete?.Invoke();

            //Apply fade in
            foreach (var fade in clip.fadeIN)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.blocksRaycasts = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 1;
            }

            //Apply fade out
            foreach (var fade in clip.fadeOUT)
            {
                fade.canvasGroup.interactable = !fade.ignoreInteractions;
                fade.canvasGroup.blocksRaycasts = !fade.ignoreInteractions;
                fade.canvasGroup.alpha = 0;
            }
        }
    }

    public AnimationClip GetClip(string clipName)
    {
        // Returns null when no clip has that name; with duplicate names, the first in the list
        // wins.
        return clips.Find(x => x.name == clipName);
    }
}
