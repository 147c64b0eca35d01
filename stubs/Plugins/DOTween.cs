// Stand-in for the DOTween plug-in (DG.Tweening): tweens that move, turn or scale a transform over
// game time with the ease named, stepped by the Engine each frame after Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        InQuint,
        OutCirc,
        InOutCirc,
        InOutBack
    }

    public enum RotateMode
    {
        Fast
    }

    public delegate void TweenCallback();

    /// <summary>
    /// Plays forward from its start to its end value and calls OnComplete once there; killed then,
    /// unless SetAutoKill(false) keeps it for PlayBackwards and PlayForward.
    /// </summary>
    public class Tweener
    {
        internal readonly Transform target;
        private readonly float duration;
        private readonly Action<float> apply;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;
        private bool autoKill = true;
        private float elapsed;
        private int direction = 1;
        private bool playing = true;

        internal Tweener(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            DOTween.tweens.Add(this);
        }

        public Tweener SetEase(Ease value)
        {
            ease = value;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tweener SetAutoKill(bool value)
        {
            autoKill = value;
            return this;
        }

        public Tweener Play()
        {
            playing = true;
            return this;
        }

        public void PlayBackwards()
        {
            direction = -1;
            playing = true;
        }

        public void PlayForward()
        {
            direction = 1;
            playing = true;
        }

        /// <summary>False once the tween is over for good.</summary>
        internal bool Step(float dt)
        {
            if (target == null)
            {
                return false;
            }
            if (!playing)
            {
                return true;
            }
            elapsed = Mathf.Clamp(elapsed + dt * direction, 0, duration);
            float t = duration > 0 ? elapsed / duration : 1;
            apply(Eased(t));
            if ((direction > 0 && t >= 1) || (direction < 0 && t <= 0))
            {
                playing = false;
                if (direction > 0)
                {
                    onComplete?.Invoke();
                    return !autoKill;
                }
            }
            return true;
        }

        private float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuint:
                    return t * t * t * t * t;
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
                case Ease.InOutBack:
                    const float s = 1.70158f * 1.525f;
                    return t < 0.5f
                        ? 2 * t * 2 * t * ((s + 1) * 2 * t - s) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) + 2) / 2;
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Step(float dt)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tween.Step(dt))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is ignored here; in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // Each shortcut here reads the start value when the tween is made, whereas DOTween
            // reads it when the tween starts, on its first update.
            Vector3 from = target.position;
            return new Tweener(target, duration, t => target.position = Vector3.LerpUnclamped(from, endValue, t));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.localPosition.y;
            return new Tweener(target, duration, t =>
                target.localPosition = new Vector3(target.localPosition.x, from + (endValue - from) * t, target.localPosition.z));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion from = target.rotation;
            Quaternion to = Quaternion.Euler(endValue);
            return new Tweener(target, duration, t => target.rotation = Quaternion.Slerp(from, to, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Vector3.LerpUnclamped(from, Vector3.one * endValue, t));
        }

        /// <summary>Stops every tween of this transform where it stands, without its OnComplete.</summary>
        public static int DOKill(this Component target)
        {
            // This stub has no complete argument; DOTween's DOKill(true) can instead send tweens
            // to their end and run OnComplete.
            return DOTween.tweens.RemoveAll(tween => tween.target == target.transform);
        }
    }
}
