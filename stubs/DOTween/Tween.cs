// Stand-in for DOTween (DG.Tweening): DOMoveX/DOMoveY on a Transform move that axis over the
// duration, advanced each frame by an updater behaviour made on first use.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        public bool active = true;
        public bool playedOnce;
        /// <summary>Time elapsed in the one loop a tween plays here.</summary>
        public float position;
        internal float duration;
        internal int completedLoops;
        internal System.Action<float> setter;
        internal System.Action onStart;

        public bool IsComplete()
        {
            return completedLoops >= 1;
        }

        public int CompletedLoops()
        {
            return completedLoops;
        }

        internal void Advance(float delta)
        {
            if (!playedOnce)
            {
                playedOnce = true;
                onStart();
            }
            position += delta;
            if (position >= duration)
            {
                position = duration;
                completedLoops++;
            }
            // Moves linearly, with t as elapsed time over duration; DOTween's default ease is
            // OutQuad, so a real tween starts faster and slows toward the end.
            setter(duration > 0 ? position / duration : 1);
            if (IsComplete())
            {
                // Killed on completion, as DOTween does by default.
                active = false;
            }
        }
    }

    public class Tweener : Tween
    {
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return TweenUpdater.Add(duration, () => from = target.position.x,
                t => target.position = new Vector3(from + (endValue - from) * t, target.position.y, target.position.z));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return TweenUpdater.Add(duration, () => from = target.position.y,
                t => target.position = new Vector3(target.position.x, from + (endValue - from) * t, target.position.z));
        }
    }

    /// <summary>Advances the live tweens once a frame, in scaled time.</summary>
    public class TweenUpdater : MonoBehaviour
    {
        static TweenUpdater instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(float duration, System.Action onStart, System.Action<float> setter)
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<TweenUpdater>();
            }
            var tween = new Tweener { duration = duration, onStart = onStart, setter = setter };
            instance.tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                tween.Advance(Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}
