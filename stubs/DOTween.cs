// Stand-in for DOTween (DG.Tweening), a Unity plug-in: a transform's local move over a duration,
// run on the player's frames, then its OnComplete callback.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        internal Transform target;
        internal Vector3 from, to;
        internal float duration, elapsed;
        internal TweenCallback onComplete;
    }

    internal static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Step(float deltaTime)
        {
            foreach (var t in tweens.ToList())
            {
                t.elapsed += deltaTime;
                t.target.localPosition = Vector3.Lerp(t.from, t.to, t.duration > 0f ? t.elapsed / t.duration : 1f);
                if (t.elapsed >= t.duration)
                {
                    tweens.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// complete is ignored here. In DOTween, true first sends each tween to its end and fires
        /// its OnComplete before killing it.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.tweens.RemoveAll(t => t.target == target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = new Tweener { target = target, from = target.localPosition, to = endValue, duration = duration };
            DOTween.tweens.Add(t);
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tweener
        {
            t.onComplete = action;
            return t;
        }
    }
}
