/*
 * Dance state: ready immediately, and ending it only resets DanceId to -1.
 */
using UnityEngine;

public class DanceAnim : AnimationBase
{
    public override void StartAnim() {
        isReady = true;
        StartCoroutine(ChangeAnim());
    }

    public override void EndAnim(bool resetForward) {
        anim.SetFloat("DanceId", -1);
    }
}
