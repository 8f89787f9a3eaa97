/*
 * Unbalanced-run state that becomes ready after startDuration and, when ending, calls the base
 * Stop without touching any animator parameter of its own.
 */
using System.Collections;
using UnityEngine;

public class UnbalancedRunAnim : AnimationBase
{
    public override void StartAnim() {
        isReady = false;
        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
    }

    IEnumerator WaitStart() {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
    }

    public override void EndAnim(bool resetForward) {
        isReady = false;

        Stop();
    }
}
