/*
 * Up-climb state. Unlike forward climb, it applies no root motion while starting and simply
 * becomes ready after startDuration. EndAnim clears IsUpClimb and applies root motion for
 * endDuration. It then eases the parent toward the stage's recalculated position instead of
 * snapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClimbUpAnim : AnimationBase
{
    bool applyRootMotion;

    public override void StartAnim()
    {
        isReady = false;

        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());

        anim.SetBool("IsUpClimb", true);
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
    }

    public override void EndAnim(bool resetForward)
    {
        isReady = false;
        anim.SetBool("IsUpClimb", false);

        Stop();
        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        applyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        applyRootMotion = false;

        ActorControllerBase actor = GetComponentInParent<ActorControllerBase>();
        Vector3 nextPosition = actor.CurrentStage.ReCalculateCurrentPosition(actor);
        StartCoroutine(NextPosition(nextPosition));
    }

    void OnAnimatorMove()
    {
        if(!applyRootMotion)
            return;
        if(anim.GetCurrentAnimatorStateInfo(layerIndex).IsTag("Motion"))
        {
            transform.parent.position += anim.deltaPosition;
        }
    }

    /// <summary>
    /// Runs for 0.2 s, closing 5 × deltaTime of the remaining gap per frame. At 60 fps that is
    /// about 8% per frame over roughly 12 frames, covering about two thirds of the gap without
    /// reaching the target exactly.
    /// </summary>
    IEnumerator NextPosition(Vector3 nextPosition) {
        float timer = 0.2f;
        while (timer > 0) {
            transform.parent.position = Vector3.Lerp(transform.parent.position, nextPosition, Time.deltaTime * 5f);
            timer -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
