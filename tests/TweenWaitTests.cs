/*
 * Checks that each DOTween yield instruction holds a coroutine until its tween reaches the state
 * it names. Six coroutines wait on one tween that moves an object to x = 10 over one second, and
 * each records the x it resumed at, while Engine steps frames by hand.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class TweenWaitTests : SceneTest
{
    class Waiter : MonoBehaviour
    {
    }

    [Fact]
    public void EachWaitResumesWhenItsTweenReachesTheStateItNames()
    {
        var mover = new GameObject("mover");
        Tween tween = mover.transform.DOMoveX(10, 1.0f);
        Waiter waiter = new GameObject("waiter").AddComponent<Waiter>();
        var resumedAtX = new Dictionary<string, float>();
        // A key missing from the dictionary means that wait still holds.
        IEnumerator Wait(string name, CustomYieldInstruction wait)
        {
            yield return wait;
            resumedAtX[name] = mover.transform.position.x;
        }
        waiter.StartCoroutine(Wait("start", new DOTweenCYInstruction.WaitForStart(tween)));
        waiter.StartCoroutine(Wait("position", new DOTweenCYInstruction.WaitForPosition(tween, 0.5f)));
        waiter.StartCoroutine(Wait("completion", new DOTweenCYInstruction.WaitForCompletion(tween)));
        waiter.StartCoroutine(Wait("loops", new DOTweenCYInstruction.WaitForElapsedLoops(tween, 1)));
        waiter.StartCoroutine(Wait("kill", new DOTweenCYInstruction.WaitForKill(tween)));
        waiter.StartCoroutine(Wait("rewind", new DOTweenCYInstruction.WaitForRewind(tween)));

        // After one 0.1 s frame, only the start wait should have resumed, with x at 1.
        Engine.Frame(0.1f);
        Assert.Equal(new[] { "start" }, resumedAtX.Keys);
        Assert.Equal(1f, resumedAtX["start"], 3);

        // The total time becomes 1.6 s, past the one-second duration.
        for (int i = 0; i < 15; i++)
        {
            Engine.Frame(0.1f);
        }
        // Position 0.5 is half the duration, so x should be near 5, give or take one frame's step.
        Assert.InRange(resumedAtX["position"], 4.99f, 6.01f);
        foreach (string name in new[] { "completion", "loops", "kill", "rewind" })
        {
            Assert.Equal(10f, resumedAtX[name], 3);
        }
        Assert.False(tween.active);
    }
}
