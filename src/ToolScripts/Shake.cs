/*
 * Shakes this Transform's local position around a saved rest point. Each hop goes to a random
 * point within the intensity radius, for one frame's worth of unscaled time. ShakeTrigger starts
 * or restarts the coroutine. Remaining time counts down by hop length until it runs out or
 * StopShaking resets everything. Unscaled time keeps the shake going while Time.timeScale is zero.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ToolScripts
{
    public class Shake : MonoBehaviour
    {
        private Coroutine _activeShakeCoroutine;

        private float _time;

        private float _intensity;

        private Vector3 _defaultPosition;

        private Action _onCompleteCallback;

        public void ShakeTrigger(float time, float intensity, Action onCompleteCallback = null)
        {
            _time = time;
            _intensity = intensity;
            _onCompleteCallback = onCompleteCallback;

            // A restart goes back to the saved rest point instead of saving the shifted position.
            // Repeated triggers therefore keep the first rest point.
            if (_activeShakeCoroutine != null)
            {
                StopCoroutine(_activeShakeCoroutine);
                transform.localPosition = _defaultPosition;
            }
            else
            {
                _defaultPosition = transform.localPosition;
            }

            _activeShakeCoroutine = StartCoroutine(ShakeTrigger());
        }

        public void ShakeTrigger(float intensity)
        {
            // Shakes with no time limit until StopShaking is called.
            ShakeTrigger(float.PositiveInfinity, intensity);
        }

        public void UpdateIntensity(float intensity)
        {
            _intensity = intensity;
        }

        public void StopShaking()
        {
            _time = 0;
            _intensity = 0;
            StopAllCoroutines();
            _activeShakeCoroutine = null;
            transform.localPosition = _defaultPosition;
        }

        public bool IsActive => _time > 0;

        private IEnumerator ShakeTrigger()
        {
            while (_time > 0)
            {
                // Each hop is planned to last as long as the previous frame's unscaled delta.
                var singleMovementTime = Time.unscaledDeltaTime;
                var currentPosition = transform.localPosition;
                // The target is a random point on a sphere of radius intensity around the rest
                // point.
                var destPosition = (_defaultPosition + (UnityEngine.Random.onUnitSphere * _intensity));
                var currentMovementTime = 0f;

                do
                {
                    yield return null;
                    currentMovementTime += Time.unscaledDeltaTime;
                    transform.localPosition = Vector3.Lerp(currentPosition, destPosition, currentMovementTime / singleMovementTime);
                } while (singleMovementTime > currentMovementTime);

                // The planned hop length is subtracted, not the time that actually passed.
                _time -= singleMovementTime;
            }

            // The callback runs before the position is restored to the rest point.
            _onCompleteCallback?.Invoke();
            
            transform.localPosition = _defaultPosition;
            _activeShakeCoroutine = null;
        }
    }
}
