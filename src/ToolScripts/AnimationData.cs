/*
 * Holds one tween of a Transform's position, rotation or scale and steps it frame by frame.
 * AnimationScript calls Init once, then UpdateAnimTime each tick. UpdateAnimTime runs a
 * three-state cycle: hold the start pose for delayOnStart, run normalized time toward
 * destAnimTime, then hold the end pose for delayOnFinish. The owning script's curve and loop type
 * decide the pose and what happens at the end. When animatePhysics is set, moves go through a
 * kinematic Rigidbody instead of writing the Transform directly.
 */
using System;
using UnityEngine;

namespace ToolScripts
{
    [Serializable]
    public class AnimationData
    {
        /// <summary>
        /// The owner supplies the shared animationCurve and loopType, so Init must run before any
        /// update.
        /// </summary>
        private AnimationScript _baseScript;

        public Transform transform;

        private AnimState _animState = AnimState.Started;

        public AnimationType animationType;

        /// <summary>
        /// currentValue holds the last value written, curve-mapped between startValue and
        /// destValue.
        /// </summary>
        public Vector3 startValue, destValue, currentValue;

        /// <summary>
        /// The span from start to destination is fixed in Init before any delta offset, and
        /// incremental loops reuse it.
        /// </summary>
        private Vector3 _animDistance;

        public AnimationConstraints constraints;

        public Action onAnimationStarted, onAnimationFinished;

        private float _animTime;

        /// <summary>
        /// This is the normalized time being run toward: 1 going forward, 0 going back in a
        /// ping-pong.
        /// </summary>
        public int destAnimTime;

        /// <summary>
        /// Normalized time that Init starts from, letting an animation begin part way through.
        /// </summary>
        public float timeOffset;

        public bool localSpace = true;

        /// <summary>
        /// incremental chains each loop onto the last end value; useDestValueAsDelta makes start
        /// and destination relative to the Transform's value at Init.
        /// </summary>
        public bool incremental, useDestValueAsDelta;
        
        public float delayOnStart, delayOnFinish;

        private float _currentDelayTime;

        private Rigidbody _rigidbody;

        private enum AnimState
        {
            Started,
            Running,
            Finished
        }
        
        /// <summary>
        /// The result is negative while a ping-pong runs backward, so callers can read both
        /// direction and progress.
        /// </summary>
        public float GetCurrentAnimTime()
        {
            return _animTime * (destAnimTime == 0 ? -1 : 1);
        }

        public Vector3 Position
        {
            get => localSpace ? transform.localPosition : transform.position;
            set
            {
                // With a Rigidbody, a local target is turned into a world target. The local delta
                // is multiplied by the parent's scale per axis, the lossy/local ratio. It is then
                // rotated by the parent's rotation, rotation times inverse localRotation, and
                // added to the world position.
                if (_rigidbody)
                {
                    if (localSpace)
                    {
                        Vector3 delta = value - transform.localPosition;
                        float x = delta.x * (transform.lossyScale.x / transform.localScale.x);
                        float y = delta.y * (transform.lossyScale.y / transform.localScale.y);
                        float z = delta.z * (transform.lossyScale.z / transform.localScale.z);
                        delta = new Vector3(x, y, z);
                        delta = (transform.rotation * Quaternion.Inverse(transform.localRotation)) * delta;
                        Vector3 destPosition = transform.position + delta;
                        _rigidbody.MovePosition(destPosition);
                    }
                    else
                    {
                        _rigidbody.MovePosition(value);
                    }
                }
                else
                {
                    if (localSpace)
                    {
                        transform.localPosition = value;
                    }
                    else
                    {
                        transform.position = value;
                    }
                }
            }
        }

        public Vector3 Rotation
        {
            get => localSpace ? transform.localEulerAngles : transform.eulerAngles;
            set
            {
                if (_rigidbody)
                {
                    // The Euler difference from the current angles is added to world angles, so
                    // local and world targets both end as one MoveRotation.
                    Vector3 deltaRotation = value - Rotation;
                    Vector3 destRotation = transform.eulerAngles + deltaRotation;
                    _rigidbody.MoveRotation(Quaternion.Euler(destRotation));
                }
                else
                {
                    if (localSpace)
                    {
                        transform.localEulerAngles = value;
                    }
                    else
                    {
                        transform.eulerAngles = value;
                    }
                }
            }
        }

        public Vector3 Scale
        {
            get => localSpace ? transform.localScale : transform.lossyScale;
            set
            {
                if (localSpace)
                {
                    transform.localScale = value;
                }
                else
                {
                    // A world scale is reached by scaling localScale per axis. For example, lossy
                    // 2 with local 1 and target 4 gives local 2.
                    Vector3 oldScale = transform.lossyScale;
                    Vector3 oldLocalScale = transform.localScale;

                    oldLocalScale = new Vector3(
                        oldLocalScale.x * value.x / oldScale.x,
                        oldLocalScale.y * value.y / oldScale.y,
                        oldLocalScale.z * value.z / oldScale.z
                    );

                    transform.localScale = oldLocalScale;
                }
                
                if(_rigidbody)
                {
                    // Scale is written directly even with a Rigidbody, so the body is woken to
                    // register the change.
                    _rigidbody.WakeUp();
                }
            }
        }
        
        /// <summary>
        /// Must run before the first update. It sets the owner, fixes the span, prepares the
        /// Rigidbody when animating physics and applies relative offsets.
        /// </summary>
        public void Init(AnimationScript baseScript, bool animatePhysics)
        {
            _baseScript = baseScript;

            _animDistance = destValue - startValue;

            if (animatePhysics)
            {
                _rigidbody = transform.gameObject.GetComponent<Rigidbody>();
                if (!_rigidbody)
                {
                    _rigidbody = transform.gameObject.AddComponent<Rigidbody>();
                }

                // Kinematic with no gravity, so only MovePosition and MoveRotation move the body.
                _rigidbody.useGravity = false;
                _rigidbody.isKinematic = true;
            }
            
            Vector3 currentTransformValue = animationType == AnimationType.Move
                ? Position
                :
                animationType == AnimationType.Rotate
                    ? Rotation
                    : Scale;

            // For example, a position of (1,0,0) with start (0,0,0) and destination (0,2,0) runs
            // from (1,0,0) to (1,2,0).
            if (useDestValueAsDelta)
            {
                startValue += currentTransformValue;
                destValue += currentTransformValue;
            }

            destAnimTime = 1;
            _animTime = timeOffset;
        }

        private Vector3 Evaluate(float animStep)
        {
            // Unclamped, so curves that go above 1 or below 0 overshoot the end values.
            return Vector3.LerpUnclamped(startValue, destValue, animStep);
        }

        private void UpdateAnimation(float currentStep)
        {
            currentValue = Evaluate(currentStep);

            switch (animationType)
            {
                case AnimationType.Move:
                    Position = currentValue;
                    break;
                case AnimationType.Rotate:
                    Rotation = currentValue;
                    break;
                case AnimationType.Scale:
                default:
                    Scale = currentValue;
                    break;
            }
        }

        /// <summary>
        /// Advances one tick and applies the pose. During either delay, the time is held and 0 is
        /// returned. On the tick a delay ends, the state changes and the pose at the current time
        /// is applied without moving time forward.
        /// </summary>
        public float UpdateAnimTime(float timeDelta)
        {
            if (_animState == AnimState.Started)
            {
                if (_currentDelayTime < delayOnStart)
                {
                    _currentDelayTime += timeDelta;
                    UpdateAnimation(_baseScript.animationCurve.Evaluate(0));
                    return 0;
                }
                
                onAnimationStarted?.Invoke();
                _currentDelayTime = 0;
                _animState = AnimState.Running;
            }

            else if (_animState == AnimState.Finished)
            {
                if (_currentDelayTime < delayOnFinish)
                {
                    _currentDelayTime += timeDelta;
                    UpdateAnimation(_baseScript.animationCurve.Evaluate(1));
                    return 0;
                }
                
                _currentDelayTime = 0;
                _animState = AnimState.Started;
                if (_baseScript.loopType != LoopType.PingPong)
                {
                    // A loop restarts from 0 only once its end value has been shown and held.
                    _animTime = 0;
                    if (incremental)
                    {
                        // Continues from the last end. Angles wrap each axis below 360; positions
                        // and scales do not. For example, 260 to 350 with a span of 90 runs next
                        // 350 to 440, then 80 to 170. C# % keeps the sign of negative values.
                        startValue = animationType == AnimationType.Rotate
                            ? new Vector3(destValue.x % 360, destValue.y % 360, destValue.z % 360)
                            : destValue;
                        destValue = startValue + _animDistance;
                    }
                }
            }
            else
            {
                // Time runs backward when the target is 0.
                _animTime += timeDelta * (destAnimTime == 0 ? -1 : 1);

                // The clamp makes the end test below exact, e.g. 0.98 + 0.05 becomes 1.
                _animTime = Mathf.Clamp(_animTime, 0f, 1f);

                if (Mathf.Abs(_animTime - destAnimTime) < Mathf.Epsilon) FinishAnimation();
            }

            UpdateAnimation(_baseScript.animationCurve.Evaluate(_animTime));

            return _animTime;
        }

        public void ResetAnimation()
        {
            _animTime = 0;
            _currentDelayTime = 0;
            _animState = AnimState.Started;
            UpdateAnimation(_baseScript.animationCurve.Evaluate(_animTime));
        }

        /// <summary>
        /// onAnimationFinished fires before the loop type is handled. Once leaves the state at
        /// Running with time at 1. PingPong flips the target and holds the end pose after reaching
        /// 1, or the start pose after reaching 0. Any other loop type goes to Finished, which holds
        /// the end pose and then restarts.
        /// </summary>
        private void FinishAnimation()
        {
            onAnimationFinished?.Invoke();

            switch (_baseScript.loopType)
            {
                case LoopType.Once:
                    break;
                case LoopType.PingPong:
                    destAnimTime = destAnimTime == 0 ? 1 : 0;
                    _animState = destAnimTime == 1 ? AnimState.Started : AnimState.Finished;
                    break;
                default:
                    _animState = AnimState.Finished;
                    break;
            }
        }
    }
}
