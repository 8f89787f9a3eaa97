/*
 * Drives a character's Animator by switching between a list of AnimationBase states matched by
 * MoveType, moving the actor each frame and switching to a ragdoll on demand. Move is the
 * per-frame entry point. When the requested MoveType differs from the current state's, Move starts
 * the ChangeAnim coroutine instead of moving. ChangeAnim ends the old state unless ragdolled,
 * waits its endDuration, starts the matching state, and sets currentMoveType only once the new
 * state reports ready. ResetAnim and ReSpawnPlayer call StopAllCoroutines first, which drops any
 * pending switch or ragdoll timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;

public class AnimController : MonoBehaviour
{
    public MoveType currentMoveType;

    Animator anim;
    RagdollUtility ragdollUtility;

    public Rigidbody pelvis;
    private Vector3 ragdollStartPosition;
    private Vector3 pelvisLocalPosition;

    [SerializeField] private List<AnimationBase> anims = new List<AnimationBase>();
    [SerializeField] private bool isRagdollActive;

    public AnimationBase currentAnim;
    public Vector3 currentDirection = Vector3.forward;
    private Rigidbody rigid;
    [SerializeField] private Rigidbody innerRigid;
    [SerializeField] private CapsuleCollider innerCapsule;
    private ActorControllerBase actor;
    private Vector3 _lastMovementDirection;

    private bool isStoping;
    /// <summary>
    /// UpdateLayer zeroes the weights of layer indices 0 through 9 only.
    /// </summary>
    const int LAYERCOUNT = 10;

    void Awake()
    {
        // The first entry of anims is the starting state, so the list must not be empty.
        currentAnim = anims[0];
        currentAnim.StartAnim();

        ragdollUtility = GetComponent<RagdollUtility>();
        anim = GetComponent<Animator>();
        rigid = GetComponentInParent<Rigidbody>();

        actor = GetComponentInParent<ActorControllerBase>();

        // DisableRagdoll restores this rest position after the ragdoll has moved the pelvis.
        pelvisLocalPosition = pelvis.transform.localPosition;
    }

    public void Move(MovementData movementData, ActorControllerBase actor)
    {
        if (!currentAnim.isReady)
        {
            return;
        }
        if (isRagdollActive)
        {
            return;
        }
        if (currentMoveType == MoveType.dance)
        {
            return;
        }
        // A new MoveType only starts the switch; movement resumes on later calls once currentAnim
        // is the matching state and ready.
        if (movementData.MoveType != currentAnim.moveType)
        {
            SetMoveType(movementData.MoveType, movementData.MoveDistance.normalized);
            return;
        }

        // Clearing the flag stops the per-frame Stop calls made in Update.
        isStoping = false;
        currentAnim.Move();

        // The actor moves only while the state's forward value is positive, so RunAnim must first
        // ramp forward up through Move.
        if (currentAnim.forward > 0)
        {
            actor.transform.position += movementData.MoveDistance;

            // Climb-up and rope keep the facing saved by the last other move instead of turning
            // toward MoveDirection.
            if (movementData.MoveType != MoveType.climbUp && movementData.MoveType != MoveType.rope)
            {
                actor.transform.forward = movementData.MoveDirection;
                _lastMovementDirection = movementData.MoveDirection;
            }
            else
            {
                actor.transform.forward = _lastMovementDirection;
            }
        }
    }

    /// <summary>
    /// Turn grows with 1 - cos of the horizontal angle to lookPosition and takes its sign from
    /// cross.y, which is positive for a target to the right. A target 10° off gives about 0.015 ×
    /// 4.75 ≈ 0.07. The value reaches the clamp of 1 at roughly 38°.
    /// </summary>
    public void SetTurn(Vector3 lookPosition)
    {
        Vector3 inputDir = lookPosition - transform.position;

        float dot = DotVertical(transform.forward, inputDir);

        Vector3 cross = Vector3.Cross(transform.forward, inputDir);

        int xDir = cross.y > 0 ? 1 : -1;

        if (xDir == -1)
        {
            dot = 1 - dot;
            dot *= -1;
        }
        else
        {
            dot = 1 - dot;
        }

        dot *= 4.75f;
        dot = Mathf.Clamp(dot, -1f, 1f);

        // This eases the value toward the target: at 60 fps the factor is about 0.033, so each
        // frame closes roughly 3% of the gap.
        dot = Mathf.Lerp(anim.GetFloat("Turn"), dot, Time.deltaTime * 2);

        anim.SetFloat("Turn", dot);
    }

    /// <summary>
    /// Drops the Y components before normalizing, so height difference does not affect the angle; a
    /// zero horizontal vector yields 0.
    /// </summary>
    private float DotVertical(Vector3 a, Vector3 b)
    {
        Vector2 first = new Vector2(a.x, a.z);
        Vector2 second = new Vector2(b.x, b.z);

        return Vector2.Dot(first.normalized, second.normalized);
    }

    public void AddRagdollForce(Vector3 force)
    {
        // Only the first hit applies; the flag stays set until DisableRagdoll clears it.
        if (isRagdollActive)
        {
            return;
        }
        if(LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel)
        {
            PositionFinder.instance.SetDiePlayer(this);
        }

        isRagdollActive = true;
        EnableRagdoll(force);
    }

    private void EnableRagdoll(Vector3 force)
    {
        SetInnerState(false);

        ragdollStartPosition = transform.position;
        pelvis.gameObject.SetActive(true);

        ragdollUtility.EnableRagdoll();

        // VelocityChange ignores mass, so the pelvis gains 55% of the given vector as velocity at
        // once.
        pelvis.AddForce(force * 0.55f, ForceMode.VelocityChange);
        StartCoroutine(DisableRigids());
    }

    /// <summary>
    /// Runs 4 seconds after the ragdoll starts; only on bonus levels does it hide the pelvis.
    /// </summary>
    IEnumerator DisableRigids()
    {
        yield return new WaitForSeconds(4);
        if (LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel)
        {
            pelvis.gameObject.SetActive(false);
        }
    }

    public void UpdateForward(float forward)
    {
        anim.SetFloat("Forward", forward);
    }

    /// <summary>
    /// Reactivates the pelvis, in case DisableRigids hid it, before restoring its local position
    /// and turning the ragdoll off.
    /// </summary>
    private void DisableRagdoll()
    {
        GetComponent<CharacterBase>().ResetPlayer();
        pelvis.gameObject.SetActive(true);

        pelvis.transform.localPosition = pelvisLocalPosition;
        ragdollUtility.DisableRagdoll();
        isRagdollActive = false;
    }

    /// <summary>
    /// true enables the inner collider with a dynamic body; false disables the collider and makes
    /// the body kinematic.
    /// </summary>
    public void SetInnerState(bool state)
    {
        innerCapsule.enabled = state;
        innerRigid.isKinematic = !state;
    }

    void Update()
    {
        // Runs every frame until Move clears the flag; for RunAnim this lowers forward by
        // runAnimSmoothness per frame down to 0.
        if (isStoping)
        {
            currentAnim.Stop();
        }
    }

    public void Stop()
    {
        isStoping = true;
    }

    public void StartDance(int danceId)
    {
        if (currentMoveType == MoveType.dance)
        {
            return;
        }

        // currentMoveType is set before ChangeAnim, so Move rejects input from this call on.
        currentMoveType = MoveType.dance;
        anim.SetFloat("DanceId", danceId);
        StartCoroutine(ChangeAnim(MoveType.dance));
    }

    public void StartLoseDance()
    {
        // The integer overload excludes the upper bound, giving an id from 15 to 19.
        int randomDance = UnityEngine.Random.Range(15, 20);
        StartDance(randomDance);
    }

    public void ResetAnim()
    {
        UpdateLayer(0);
        // StopAllCoroutines runs before SetMoveType, so the ChangeAnim started below survives.
        StopAllCoroutines();
        ResetRigid();
        anim.SetFloat("DanceId", -1);
        anim.SetFloat("Forward", 0);
        anim.SetFloat("Turn", 0);
        ResetBoolVariables();
        anim.SetTrigger("Finish");
        SetMoveType(MoveType.run, Vector3.forward);
        DisableRagdoll();
        SetInnerState(true);
    }

    /// <summary>
    /// Puts the character straight into the given state with no end or start transition, and marks
    /// it ready at once. Like ResetAnim, it first stops a pending ChangeAnim or DisableRigids.
    /// </summary>
    public void ReSpawnPlayer(MoveType moveType)
    {
        StopAllCoroutines();
        DisableRagdoll();
        ResetRigid();
        // Needs an anims entry for moveType; Find returns null otherwise.
        currentAnim = anims.Find(a => a.moveType == moveType);
        currentMoveType = moveType;
        UpdateLayer(currentAnim.layerIndex);
        currentAnim.isReady = true;
        anim.SetFloat("DanceId", -1);
        anim.SetFloat("Forward", 0);
        anim.SetFloat("Turn", 0);
        SetInnerState(true);
        if (moveType == MoveType.run)
        {
            ResetBoolVariables();
            anim.SetTrigger("Finish");
            return;
        }

        // Non-run states restart from the Idle state on layer 0.
        anim.Play("Idle", 0);
    }

    void ResetRigid()
    {
        // rigid is null when neither this object nor any parent has a Rigidbody.
        if (rigid == null)
        {
            return;
        }
        rigid.velocity = Vector3.zero;
        rigid.angularVelocity = Vector3.zero;
        rigid.isKinematic = true;
    }

    void ResetBoolVariables()
    {
        anim.SetBool("IsForwardClimb", false);
        anim.SetBool("IsUpClimb", false);
        anim.SetBool("OnRope", false);
        anim.SetBool("StartSwing", false);
        anim.SetBool("OnSwing", false);
        anim.SetBool("IsFalling", false);
        anim.SetBool("OnZipline", false);
        anim.SetBool("OnRamp", false);
        anim.SetBool("OnLadder", false);
    }

    void UpdateLayer(int activeLayerIndex)
    {
        for (int i = 0; i < LAYERCOUNT; i++)
        {
            anim.SetLayerWeight(i, 0f);
        }

        anim.SetLayerWeight(activeLayerIndex, 1f);
    }

    public void SetMoveType(MoveType newMoveType, Vector3 moveDirection)
    {
        StartCoroutine(ChangeAnim(newMoveType));
        currentDirection = moveDirection;
    }

    public float GetAnimForward()
    {
        // Returns 0 while a state is starting or ending.
        if (currentAnim.isReady)
            return currentAnim.forward;

        return 0;
    }

    public float GetForward() {
        return anim.GetFloat("Forward");
    }

    IEnumerator ChangeAnim(MoveType newMoveType)
    {
        // Swing keeps the current forward value; RunAnim.EndAnim only runs Stop when this is true.
        bool resetFoward = newMoveType != MoveType.swing;

        if (!isRagdollActive)
        {
            currentAnim.EndAnim(resetFoward);
            yield return new WaitForSeconds(currentAnim.endDuration);
        }

        currentAnim = anims.Find(a => a.moveType == newMoveType);
        currentAnim.StartAnim();

        // Until the new state is ready, currentMoveType still holds the old type.
        yield return new WaitUntil(() => currentAnim.isReady);
        currentMoveType = newMoveType;
    }
}
