/*
 * Run state with a Forward blend that moves by runAnimSmoothness per Move or Stop call, clamped to
 * 0–1; a step of 0.05 takes 20 calls to go from 0 to 1. EndAnim lowers forward once only when
 * resetForward is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunAnim : AnimationBase
{
	public float runAnimSmoothness;

    public override void StartAnim()
    {
        isReady = false;
        StartCoroutine(ChangeAnim());
		StartCoroutine(WaitStart());
	}

	IEnumerator WaitStart()
	{
		yield return new WaitForSeconds(startDuration);
        isReady = true;
    }

    public override void EndAnim(bool resetForward)
    {
        isReady = false;

        if (resetForward) {
			Stop();
		}
    }

	public override void Move()
	{
		forward += runAnimSmoothness;
		forward = Mathf.Clamp01(forward);
		anim.SetFloat("Forward", forward);
	}

	public override void Stop()
	{
		forward -= runAnimSmoothness;
		forward = Mathf.Clamp01(forward);
		anim.SetFloat("Forward", forward);
	}
}
