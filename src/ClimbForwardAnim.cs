/*
 * Forward-climb state. StartAnim sets IsForwardClimb and adds animator root motion to the parent
 * transform for startDuration. It then marks the state ready and snaps the parent to the stage's
 * recalculated position. EndAnim clears the flag, runs the same root-motion window for
 * endDuration, and snaps again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClimbForwardAnim : AnimationBase
{
    bool applyRootMotion;

    public override void StartAnim()
    {
        isReady = false;

        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());

        anim.SetBool("IsForwardClimb", true);
        applyRootMotion = true;
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
        applyRootMotion = false;

        ActorControllerBase actor = GetComponentInParent<ActorControllerBase>();
        transform.parent.position = actor.CurrentStage.ReCalculateCurrentPosition(actor);
    }

    public override void EndAnim(bool resetForward)
    {
        isReady = false;
        anim.SetBool("IsForwardClimb", false);

        Stop();
        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        applyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        applyRootMotion = false;

        ActorControllerBase actor = GetComponentInParent<ActorControllerBase>();
        transform.parent.position = actor.CurrentStage.ReCalculateCurrentPosition(actor);
    }

    /// <summary>
    /// Moves the parent only inside the start and end windows, and only while the current state on
    /// this layer is tagged Motion.
    /// </summary>
    void OnAnimatorMove()
    {
        if (!applyRootMotion)
            return;
        if (anim.GetCurrentAnimatorStateInfo(layerIndex).IsTag("Motion"))
        {
            transform.parent.position += anim.deltaPosition;
        }
    }
}
