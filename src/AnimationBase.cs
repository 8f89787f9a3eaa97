/*
 * Base class for actor animation states that share one Animator. Awake caches the Animator and
 * AnimController on the same object, and the actor controller and Rigidbody from its parents;
 * subclasses supply StartAnim and EndAnim. ChangeAnim blends this state's layer in over half a
 * second against whichever other layer is fully weighted. Move and Stop set the Animator's Forward
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class AnimationBase : MonoBehaviour
{
    [System.NonSerialized]
    public Animator anim;
    [System.NonSerialized]
    public Rigidbody rigid;
    [System.NonSerialized]
    public ActorControllerBase control;
    [System.NonSerialized]
    public AnimController animControl;

    public MoveType moveType;

    public float startDuration;
    public float endDuration;
    public float moveSpeed;

    public float forward;
    public int layerIndex;
    [System.NonSerialized]
    public int totalIndexCount = 10;
    public bool isReady;

    public abstract void StartAnim();
    public abstract void EndAnim(bool resetFoward);

    public void Awake()
    {
        control = GetComponentInParent<ActorControllerBase>();
        rigid = GetComponentInParent<Rigidbody>();
        anim = GetComponent<Animator>();
        animControl = GetComponent<AnimController>();

        // With root motion on, movement in the clips moves the object.
        anim.applyRootMotion = true;
    }

    public IEnumerator ChangeAnim()
    {
        // Takes the first other layer, among the first totalIndexCount, whose weight is exactly 1;
        // if there is none, this layer is set to 1 at once.
        int index = -1;
        for (int i = 0; i < totalIndexCount; i++)
        {
            if (anim.GetLayerWeight(i) == 1 && i != layerIndex)
            {
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            anim.SetLayerWeight(layerIndex, 1);
            yield break;
        }

        // Fades over 0.5 s at 2 weight per second, so at 60 fps each frame adds about 0.033. The
        // lines after the loop snap the weights to 1 and 0 to absorb rounding.
        float tiem = 0.5f;
        float weight = 0;
        float perSecondWeight = (1.0f / tiem);

        while (tiem > 0)
        {
            anim.SetLayerWeight(layerIndex, weight);
            anim.SetLayerWeight(index, 1 - weight);
            weight += perSecondWeight * Time.deltaTime;
            tiem -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        anim.SetLayerWeight(layerIndex, 1);
        anim.SetLayerWeight(index, 0);

        yield break;
    }

    public virtual void Move()
    {
        forward = 1;
        anim.SetFloat("Forward", forward);
    }

    public virtual void Stop()
    {
        forward = 0;
        anim.SetFloat("Forward", forward);
    }
}
