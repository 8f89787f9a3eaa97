/*
 * Ramp state. After startDuration it replays the baked RampData path, placing the rigidbody's
 * transform at one point per frame and setting animator bools from each point's state. The inner
 * collider stays off during playback. After the last point it clears the bools and turns the inner
 * collider back on. It then applies root motion for endDuration and snaps to the stage's
 * recalculated position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RampAnim : AnimationBase
{
    public bool ApplyRootMotion {get; private set; }

    public override void StartAnim()
    {
        isReady = false;
        ApplyRootMotion = false;

        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;

        StartCoroutine(MoveOnPath());
    }

    IEnumerator MoveOnPath()
    {
        animControl.SetInnerState(false);
        
        PhysicsSimulation simulationData = GetComponentInParent<ActorControllerBase>().CurrentStage.GetSimulationData();
        RampData rampData = simulationData.GetRampData();

        foreach(PointData pointData in rampData.movePoints)
        {
            // Points are converted back from the simulation object's local space.
            rigid.transform.position = simulationData.transform.TransformPoint(pointData.point);
            AnimationUpdate(pointData);
            // One point per frame, so playback speed depends on frame rate rather than the fixed
            // step used when baking.
            yield return new WaitForEndOfFrame();
        }

        anim.SetBool("OnRamp", false);
        anim.SetBool("IsFalling", false);

        StartCoroutine(WaitFinish());

        animControl.SetInnerState(true);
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

    /// <summary>
    /// onGround sets nothing; OnRamp and IsFalling stay set until changed here or cleared after the
    /// path.
    /// </summary>
    private void AnimationUpdate(PointData pointData) {
        switch (pointData.state) {
            case PointState.onRamp:
            anim.SetBool("OnRamp", true);
            break;

            case PointState.onAir:
            anim.SetBool("IsFalling", true);
            break;

            case PointState.finished:
            anim.SetBool("OnRamp", false);
            // Root motion switched on here stays on through WaitFinish until endDuration passes.
            ApplyRootMotion = true;
            break;
        }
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

    /// <summary>
    /// Fires Finish without stopping a running MoveOnPath.
    /// </summary>
    public override void EndAnim(bool resetFoward)
    {
        isReady = false;

        Stop();
        anim.SetTrigger("Finish");
    }
}
