/*
 * Yield instructions that pause a Unity coroutine until a DOTween tween reaches a given state.
 * While an instruction is yielded, Unity reads keepWaiting and resumes the coroutine once it
 * returns false. Every class here also stops waiting as soon as the tween is no longer active, so
 * a killed tween does not hold a coroutine forever.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace DG.Tweening
{
    // Unity 5.3 limited CustomYieldInstruction to a subset of possibilities,
    // so we need to make a subset of those classes here to make it work with our versions.
    public static class DOTweenCYInstruction
    {
        public class WaitForCompletion : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForCompletion(Tween tween) { t = tween; }
            public override bool keepWaiting { get { return t.active && !t.IsComplete(); } }
        }
        public class WaitForRewind : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForRewind(Tween tween) { t = tween; }
            public override bool keepWaiting
            {
                // Waits until the tween has played once and its position times (completed loops +
                // 1) drops to zero. For example, at position 0.5 with no completed loops the
                // product is 0.5, so it waits until a rewind brings the position to 0.
                get { return t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0); }
            }
        }
        public class WaitForKill : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForKill(Tween tween) { t = tween; }
            public override bool keepWaiting { get { return t.active; } }
        }
        public class WaitForElapsedLoops : CustomYieldInstruction
        {
            private readonly Tween t;
            private readonly int elapsedLoops;
            public WaitForElapsedLoops(Tween tween, int elapsedLoops) { t = tween; this.elapsedLoops = elapsedLoops; }
            public override bool keepWaiting
            {
                // Resumes once CompletedLoops() reaches elapsedLoops. A value of 0 or less never
                // waits.
                get { return t.active && t.CompletedLoops() < elapsedLoops; }
            }
        }
        public class WaitForPosition : CustomYieldInstruction
        {
            private readonly Tween t;
            private readonly float position;
            public WaitForPosition(Tween tween, float position) { t = tween; this.position = position; }
            public override bool keepWaiting
            {
                // Scales the position by completed loops + 1 before comparing it with the target.
                // At position 0.4 after one completed loop, 0.4 × 2 = 0.8, so a target of 1.0
                // still waits.
                get { return t.active && t.position * (t.CompletedLoops() + 1) < position; }
            }
        }
        public class WaitForStart : CustomYieldInstruction
        {
            private readonly Tween t;
            public WaitForStart(Tween tween) { t = tween; }
            public override bool keepWaiting { get { return t.active && !t.playedOnce; } }
        }
    }
}
