/*
 * Drives an actor through a swing sequence: it waits, jumps to a swing, rides it, then jumps off
 * and lands, or fails if it drops too low. StartAnim resets the rigidbody and state. Its
 * coroutines then ease the "Forward" animator float down and set isReady after startDuration.
 * After that, Jump and the collision callbacks from the added ColliderListener move SwingState
 * forward. While the actor is on the swing, Update moves the parent transform to follow the caught
 * object, and SwingLoop scrubs the "Swing Loop" clip to match the swing's position. The takeoff
 * height saved in _safePosition is the reference for both the fail check and the landing check.
 */
using System.Collections;
using System.Collections.Generic;
using ToolScripts;
using ToolScripts.ColliderBridge;
using UnityEngine;

namespace Anims
{
    public class SwingAnim : AnimationBase
    {
        /// <summary>
        /// Set true on takeoff toward the swing and cleared by StartAnim and on landing;
        /// OnAnimatorMove applies root motion only while it is true.
        /// </summary>
        public bool ApplyRootMotion { get; private set; }
        /// <summary>
        /// StartAnim passes true to SetColliders, which makes each of these rigidbodies
        /// non-kinematic.
        /// </summary>
        [SerializeField] private List<Rigidbody> handColliders = new List<Rigidbody>();

        /// <summary>
        /// Success runs Waiting, Jumping, OnSwing, Falling, Grounded; a drop below the threshold
        /// while Jumping or Falling starts Die, which puts the state back to Waiting.
        /// </summary>
        public enum SwingState
        {
            Waiting,
            Jumping,
            OnSwing,
            Falling,
            Grounded,
        }

        public SwingState swingState;

        /// <summary>
        /// Only y and z are read: FollowSwing places the parent y units down and z units back from
        /// the swing, along the parent's own up and forward axes.
        /// </summary>
        [SerializeField] private Vector3 actorPositionOffset;
        
        private GameObject _activeSwing;
        private AnimationScript _animationScript;
        /// <summary>
        /// World y of the actor at takeoff toward the swing; the fail and landing thresholds are
        /// measured from it.
        /// </summary>
        private float _safePosition;
        private ColliderListener _colliderListener;

        /// <summary>
        /// Hides the base Awake and calls it first, then adds the ColliderListener here so that
        /// Start can subscribe to it.
        /// </summary>
        protected new void Awake()
        {
            base.Awake();
            _colliderListener = gameObject.AddComponent<ColliderListener>();
        }

        private void Start()
        {
            _colliderListener.onCollisionEnter += OnCollision;
        }

        private void Update()
        {
            if (!isReady)
                return;
            // FollowSwing needs _activeSwing, which the catching collision sets before the state
            // becomes OnSwing.
            if (swingState == SwingState.OnSwing)
                FollowSwing();
        }

        private void FollowSwing()
        {
            var parentTransform = transform.parent;
            // Example: swing at (0,5,0), parent axes aligned with the world, and offset (0,2,1)
            // give a parent position of (0,3,-1).
            parentTransform.position = _activeSwing.transform.position - parentTransform.up * actorPositionOffset.y -
                                       parentTransform.forward * actorPositionOffset.z;
        }

        /// <summary>
        /// Does the same scrubbing as one SwingLoop step, but only while the animator is already in
        /// the Swing Loop state.
        /// </summary>
        private void UpdateSwingAnim()
        {
            if (!anim.GetCurrentAnimatorStateInfo(layerIndex).IsName("Swing Loop"))
                return;

            var swingPos = _animationScript.GetSwingPosition();

            // Maps swing position 0..1 onto normalized time 0.7..1, so only the last 30% of the
            // clip is shown; for example, 0.5 becomes 0.85.
            swingPos = Remap(swingPos, 0, 1f, 0.7f, 1f);
            anim.Play("Swing Loop", layerIndex, swingPos);
        }

        private IEnumerator SwingLoop()
        {
            // Scrubbing starts 1.2 s after the catch; until then the animator plays on its own.
            yield return new WaitForSeconds(1.2f);

            // Ends once JumpFromSwing sets Falling; StopAllCoroutines in StartAnim also ends it.
            while (swingState == SwingState.OnSwing)
            {
                var swingPos = _animationScript.GetSwingPosition();
                swingPos = Remap(swingPos, 0, 1f, 0.7f, 1f);
                anim.Play("Swing Loop", layerIndex, swingPos);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The rigidbody moves only in animator states tagged "Motion" and only while
        /// ApplyRootMotion is set; any other root motion is dropped.
        /// </summary>
        private void OnAnimatorMove()
        {
            if (!ApplyRootMotion)
                return;

            if (anim.GetCurrentAnimatorStateInfo(layerIndex).IsTag("Motion"))
                rigid.position += anim.deltaPosition;
        }

        /// <summary>
        /// StopAllCoroutines must come before the three StartCoroutine calls or it would cancel
        /// them; it also ends the jump and fall loops left from an earlier run.
        /// </summary>
        public override void StartAnim()
        {
            isReady = false;
            ApplyRootMotion = false;
            StopAllCoroutines();
            ResetRigid();
            swingState = SwingState.Waiting;
            animControl.SetInnerState(false);
            SetColliders(true);
            StartCoroutine(ChangeAnim());
            StartCoroutine(WaitStart());
            StartCoroutine(LowerForward());
        }

        /// <summary>
        /// true makes each hand rigidbody non-kinematic so physics drives it; false makes them all
        /// kinematic.
        /// </summary>
        private void SetColliders(bool state)
        {
            foreach (var collider in handColliders)
                collider.isKinematic = !state;
        }

        private IEnumerator LowerForward()
        {
            // Lowers Forward by 0.02 per frame, for at most 0.3 s or until it reaches 0. Starting
            // at 1 at 60 fps, this takes about 18 frames and leaves it near 0.64; the last step
            // can take it slightly below 0.
            var timer = 0.3f;
            var forwardValue = anim.GetFloat("Forward");

            while (timer > 0 && forwardValue > 0f)
            {
                forwardValue -= 0.02f;
                anim.SetFloat("Forward", forwardValue);
                timer -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Jump and OnCollision do nothing until this finishes.
        /// </summary>
        private IEnumerator WaitStart()
        {
            yield return new WaitForSeconds(startDuration);
            isReady = true;
        }

        /// <summary>
        /// Both checks run in turn, but the first one changes Waiting to Jumping, so a single call
        /// never both takes off and leaves the swing.
        /// </summary>
        public void Jump()
        {
            if (!isReady)
                return;
            
            if (swingState is SwingState.Waiting)
            {
                anim.SetBool("StartSwing", true);
                swingState = SwingState.Jumping;
                ApplyRootMotion = true;
                StartCoroutine(JumpToSwing());
            }

            if (swingState is SwingState.OnSwing)
                JumpFromSwing();
        }

        private IEnumerator JumpToSwing()
        {
            rigid.isKinematic = false;
            _safePosition = transform.position.y;
            // Forward plus up is not normalized; if the parent's forward is horizontal, the force
            // of 36 is aimed about 45 degrees upward.
            var direction = transform.parent.forward * 1 + Vector3.up;
            rigid.AddForce(direction * 36);
            // Exits only when CatchSwing sets OnSwing or when coroutines are stopped; after a
            // failed jump it keeps adding downward force.
            while (swingState != SwingState.OnSwing)
            {
                // The Jumping condition keeps Die from starting more than once, because the state
                // becomes Falling at once.
                if (transform.position.y < _safePosition && swingState == SwingState.Jumping)
                {
                    anim.SetBool("IsFalling", true);
                    swingState = SwingState.Falling;
                    StartCoroutine(Die());
                }

                // Adds downward force each frame on top of gravity, so the arc falls faster.
                rigid.AddForce(Vector3.down * 1.65f);
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Reports the failure at once, then after 0.65 s returns to Waiting with isReady false, so
        /// later input is ignored until the next StartAnim.
        /// </summary>
        private IEnumerator Die()
        {
            control.Fail(Vector3.zero);
            yield return new WaitForSeconds(0.65f);
            swingState = SwingState.Waiting;
            isReady = false;
        }

        /// <summary>
        /// ResetRigid makes the body kinematic, so from here FollowSwing alone moves the actor.
        /// </summary>
        private void CatchSwing()
        {
            swingState = SwingState.OnSwing;
            StartCoroutine(SwingLoop());
            ResetRigid();
            anim.SetBool("OnSwing", true);
        }

        private void JumpFromSwing()
        {
            swingState = SwingState.Falling;
            anim.SetBool("OnSwing", false);
            StartCoroutine(JumpToGround());
        }

        /// <summary>
        /// Fails only below takeoff height minus 0.75. The local die flag keeps Die from starting
        /// twice, because the state stays Falling.
        /// </summary>
        private IEnumerator JumpToGround()
        {
            rigid.isKinematic = false;
            var die = false;
            var direction = transform.parent.forward * 1 + Vector3.up;
            rigid.AddForce(direction * 30);
            while (swingState != SwingState.Grounded)
            {
                if (transform.position.y < _safePosition - 0.75f && !die)
                {
                    anim.SetBool("IsFalling", true);
                    die = true;
                    StartCoroutine(Die());
                }

                rigid.AddForce(Vector3.down * 1.65f);
                yield return new WaitForEndOfFrame();
            }
        }

        private void Ground()
        {
            // Ground contacts more than 0.5 below takeoff height, or after the actor failed, are
            // ignored. With takeoff at y = 2, contact at 1.5 or higher lands, and falling below
            // 1.25 fails.
            if (transform.position.y < _safePosition - 0.5f || !control.IsActive)
                return;
            swingState = SwingState.Grounded;
            ApplyRootMotion = false;
            anim.SetBool("StartSwing", false);
            anim.SetBool("OnSwing", false);
            anim.SetBool("IsFalling", false);
            anim.SetTrigger("Finish");
            ResetRigid();
            animControl.SetInnerState(true);

            // Snaps the parent to a position computed by the current stage, replacing wherever
            // physics left it.
            var pos = control.CurrentStage.ReCalculateCurrentPosition(control);

            transform.parent.position = pos;

            // Hands movement back to the controller as a run along the parent's forward axis.
            GetComponent<AnimController>().SetMoveType(MoveType.run, transform.parent.forward);
        }
        
        /// <summary>
        /// Linear remap: (value - from1) / (to1 - from1) scaled into from2..to2. from1 and to1 must
        /// differ.
        /// </summary>
        private static float Remap(float value, float from1, float to1, float from2, float to2) =>
    	    (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        
        /// <summary>
        /// Zeroes both velocities before going kinematic, so no motion carries over when physics is
        /// turned back on.
        /// </summary>
        private void ResetRigid()
        {
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;
            rigid.isKinematic = true;
        }

        public override void EndAnim(bool resetForward)
        {
            isReady = false;
            anim.SetBool("OnSwing", false);
            anim.SetBool("StartSwing", false);
            anim.SetBool("IsFalling", false);
            ResetRigid();
            Stop();
        }

        /// <summary>
        /// Catching sets OnSwing, so the Ground branch cannot run in the same call as a catch.
        /// </summary>
        private void OnCollision(Collision collision)
        {
            if (!isReady)
                return;
            
            if (collision.transform.CompareTag("Swing") &&
                swingState == SwingState.Jumping)
            {
                // Takes the first CapsuleCollider on the tagged object or its children; an
                // AnimationScript must be on that object or one of its parents.
                _activeSwing = collision.gameObject.GetComponentInChildren<CapsuleCollider>().gameObject;
                _animationScript = _activeSwing.GetComponentInParent<AnimationScript>();
                CatchSwing();
            }

            if (swingState == SwingState.Falling &&
                collision.transform.CompareTag("Ground"))
            {
                Ground();
            }
        }
    }
}
