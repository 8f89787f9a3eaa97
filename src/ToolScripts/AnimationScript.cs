/*
 * Drives a list of AnimationData tweens with one shared curve, loop type and speed. Start
 * initializes each entry and subscribes UpdateFunc to GameManager's update or fixed-update event,
 * chosen by animatePhysics. OnDestroy removes it from the same event. Each tick passes a scaled
 * time delta to every entry and fires any step callbacks whose normalized time was crossed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ToolScripts
{
    public class AnimationScript : MonoBehaviour
    {
        /// <summary>
        /// Callbacks are keyed by normalized time in 0 to 1 and receive the index of the animation
        /// that crossed it.
        /// </summary>
        private readonly Dictionary<float, Action<int>> _animationCallback = new Dictionary<float, Action<int>>();

        public List<AnimationData> animations;
        public AnimationCurve animationCurve;
        public LoopType loopType;
        public bool animatePhysics;
        [Range(0.1f, 2f)] public float speedFactor = 1;
        public bool autoStart = true;

        private bool _animationStarted;

        private void Start()
        {
            // Initialization runs in Start, so fields set right after AddComponent, as the UI
            // panels do, are in place first.
            _animationStarted = false;

            foreach (var t in animations)
            {
                t.Init(this, animatePhysics);
            }

            if (autoStart)
            {
                StartAnimation();
            }

            if (animatePhysics)
            {
                GameManager.Instance.onFixedUpdate += UpdateFunc;
            }
            else
            {
                GameManager.Instance.onUpdate += UpdateFunc;
            }
        }

        private void OnDestroy()
        {
            if (animatePhysics)
            {
                GameManager.Instance.onFixedUpdate -= UpdateFunc;
            }
            else
            {
                GameManager.Instance.onUpdate -= UpdateFunc;
            }
        }

        void UpdateFunc()
        {
            if (!_animationStarted) return;

            // The delta follows the chosen loop and is scaled by both speedFactor and
            // GamePlayManager.GlobalSpeedMultiplier.
            var timeDelta = (animatePhysics ? Time.fixedDeltaTime : Time.deltaTime) * speedFactor *
                            GamePlayManager.GlobalSpeedMultiplier;

            for (int i = 0; i < animations.Count; i++)
            {
                float currentTime = animations[i].UpdateAnimTime(timeDelta);

                CheckForAnimCallback(currentTime, timeDelta, i);
            }
        }

        public float GetCurrentAnimTime(int animDataIndex)
        {
            return animations[animDataIndex].GetCurrentAnimTime();
        }

        public void StartAnimation()
        {
            _animationStarted = true;
        }

        public void StopAnimation()
        {
            _animationStarted = false;
        }

        public void ResetAnimation()
        {
            StopAnimation();
            foreach (var t in animations)
            {
                t.ResetAnimation();
            }
        }

        /// <summary>
        /// Returns how far the first animation's X angle has moved from start toward destination.
        /// For example, start 30 and destination -30 give a range of 60. A current angle of 350
        /// becomes -10, so the result is (30 + 10) / 60 ≈ 0.67.
        /// </summary>
        public float GetSwingPosition()
        {
            if (animations[0] == null) return 1f;

            float startValue = animations[0].startValue.x;
            float endValue = animations[0].destValue.x;

            float range = startValue - endValue;

            float currentValue = animations[0].transform.localEulerAngles.x;
            // Angles above 180 are mapped into -180..180 to match signed start and end values.
            if (currentValue > 180) currentValue -= 360;
            return (startValue - currentValue) / range;
        }

        public void OnAnimationStep(float time, Action<int> callback)
        {
            if (_animationCallback.ContainsKey(time))
            {
                // Repeated times are combined into one multicast delegate.
                _animationCallback[time] += callback;
            }
            else
            {
                _animationCallback.Add(time, callback);
            }
        }

        private void CheckForAnimCallback(float currentTime, float timeDelta, int animIndex)
        {
            // A key fires when it lies in the range (previous, current]. For example, key 0.5
            // fires on a step from 0.47 to 0.52.
            float previousTime = Mathf.Clamp(currentTime - timeDelta, 0f, 1f);

            foreach (var time in _animationCallback.Keys)
            {
                if (time > previousTime && time <= currentTime)
                {
                    _animationCallback[time].Invoke(animIndex);
                }
            }
        }
    }
}
