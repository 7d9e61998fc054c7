// Stands in for the DOTween tweening library (namespace DG.Tweening), not rebuilt: the DO* calls the
// game makes, each moving one value from where it is to the end value over the given seconds, a step
// every frame of the engine loop (scaled time), with the library's default ease (out-quad).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// One running tween. It stops by itself when done, or when its target is destroyed.
    /// </summary>
    public class Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly float from;
        private readonly float to;
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;

        /// <summary>
        /// This is a read-only property here, whereas DOTween offers IsComplete() as an extension
        /// method on a tween. This stub's Tweener also has none of DOTween's Kill, Pause, SetEase
        /// or OnComplete calls.
        /// </summary>
        public bool IsComplete { get; private set; }

        internal Tweener(UnityEngine.Object target, float from, float to, float duration, Action<float> apply)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
        }

        // Returns false once the tween is over.
        internal bool Advance(float deltaTime)
        {
            if (IsComplete)
            {
                return false;
            }
            if (target == null)
            {
                IsComplete = true;
                return false;
            }
            elapsed += deltaTime;
            if (duration <= 0f || elapsed >= duration)
            {
                apply(to);
                IsComplete = true;
                return false;
            }
            float t = elapsed / duration;
            // Out-quad is the only ease here. It matches DOTween's default, but this stub has no
            // SetEase, so unlike in DOTween the ease cannot be changed.
            float eased = t * (2f - t);
            apply(from + (to - from) * eased);
            return true;
        }
    }

    internal static class TweenRunner
    {
        private static readonly List<Tweener> running = new List<Tweener>();
        private static bool hooked;

        internal static Tweener Start(UnityEngine.Object target, float from, float to, float duration, Action<float> apply)
        {
            if (!hooked)
            {
                EngineLoop.OnFrame += Update;
                hooked = true;
            }
            Tweener tween = new Tweener(target, from, to, duration, apply);
            running.Add(tween);
            return tween;
        }

        private static void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tweener tween in running.ToArray())
            {
                if (!tween.Advance(deltaTime))
                {
                    running.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// In DOTween, DOMoveX, DOLocalMoveX and DOAnchorPosY also take an optional snapping flag.
        /// This stub leaves it out, so values are never rounded to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Start(target, target.position.x, endValue, duration, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Start(target, target.localPosition.x, endValue, duration, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            });
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Start(target, target.localScale.y, endValue, duration, y =>
            {
                Vector3 s = target.localScale;
                s.y = y;
                target.localScale = s;
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return TweenRunner.Start(target, target.anchoredPosition.y, endValue, duration, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            });
        }
    }
}
