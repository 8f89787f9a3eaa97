/*
 * Zipline state. StartAnim sets OnZipline and applies root motion until startDuration passes. It
 * then moves the rigidbody's transform along the stage's zipline at constant speed, with the inner
 * collider off. Afterwards it clears OnZipline, restores the collider, applies root motion for
 * endDuration, and snaps to the stage's recalculated position. EndAnim only fires the Finish
 * trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZiplineAnim : AnimationBase
{
    public bool ApplyRootMotion {get; private set; }

    public override void StartAnim()
    {
        isReady = false;
        ApplyRootMotion = true;

        anim.SetBool("OnZipline", true);
        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;

        StartCoroutine(MoveOnPath());
    }

    private IEnumerator MoveOnPath() {
        ApplyRootMotion = false;
        animControl.SetInnerState(false);

        //Move ON Zipline
        ZiplineData ziplineData = GetComponentInParent<ActorControllerBase>().CurrentStage.GetZiplineData();
        Vector3 ziplineDirection = ziplineData.GetZiplineDirection();

        float ziplineSpeed = ziplineData.GetZiplineSpeed();

        // The ride lasts length ÷ speed: 8 units at 4 units/s gives 2 s.
        float moveTime = ziplineDirection.magnitude / ziplineSpeed;

        // The loop runs while time remains, so the last frame can carry the body up to one frame's
        // step past the end.
        while (moveTime > 0) {
            rigid.transform.position += ziplineDirection.normalized * ziplineSpeed * Time.deltaTime;
            moveTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        anim.SetBool("OnZipline", false);
        animControl.SetInnerState(true);

        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        ApplyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        ApplyRootMotion = false;

        ActorControllerBase actor = GetComponentInParent<ActorControllerBase>();
        Vector3 nextPosition = actor.CurrentStage.ReCalculateCurrentPosition(actor);

        rigid.transform.position = nextPosition;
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

        Stop();
        anim.SetTrigger("Finish");
    }
}
