/*
 * Ladder state. Root motion from tagged Motion states is added to the rigidbody position during
 * the start window and again during the end window. StartAnim sets OnLadder and marks the state
 * ready after startDuration. EndAnim clears OnLadder, then after endDuration fires the Finish
 * trigger and places the rigidbody's transform at the stage's recalculated position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LadderAnim : AnimationBase 
{
    public bool ApplyRootMotion { get; private set; }

    public override void StartAnim()
    {
        isReady = false;
        ApplyRootMotion = true;

        anim.SetBool("OnLadder", true);
        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
        ApplyRootMotion = false;
    }

    void OnAnimatorMove()
    {
        if(!ApplyRootMotion)
            return;
        if(anim.GetCurrentAnimatorStateInfo(layerIndex).IsTag("Motion"))
        {
            rigid.position += anim.deltaPosition;
        }
    }

    public override void EndAnim(bool resetFoward)
    {
        isReady = false;
        anim.SetBool("OnLadder", false);

        Stop();

        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        ApplyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        ApplyRootMotion = false;

        anim.SetTrigger("Finish");

        ActorControllerBase actor = GetComponentInParent<ActorControllerBase>();
        Vector3 nextPosition = actor.CurrentStage.ReCalculateCurrentPosition(actor);

        rigid.transform.position = nextPosition;
    }
}
