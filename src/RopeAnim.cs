/*
 * Rope state. StartAnim sets OnRope and becomes ready after startDuration, with no root motion
 * while starting. EndAnim clears OnRope and applies root motion from tagged Motion states for
 * endDuration. It then eases the parent toward the position recalculated for control, rather than
 * for a component looked up by GetComponentInParent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RopeAnim : AnimationBase
{
    /// <summary>
    /// Written only by WaitFinish, so root motion applies only during the end window.
    /// </summary>
    public bool applyRootMotion { get; private set; }

    public override void StartAnim()
    {
        isReady = false;

        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());

        anim.SetBool("OnRope", true);
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
    }

    public override void EndAnim(bool resetForward)
    {
        isReady = false;
        anim.SetBool("OnRope", false);

        Stop();
        StartCoroutine(WaitFinish());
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

    IEnumerator WaitFinish()
    {
        applyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        applyRootMotion = false;

        Vector3 nextPosition = control.CurrentStage.ReCalculateCurrentPosition(control);
        StartCoroutine(NextPosition(nextPosition));
    }

    /// <summary>
    /// Closes 5 × deltaTime of the gap each frame for 0.2 s, roughly two thirds of the gap at 60
    /// fps.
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
