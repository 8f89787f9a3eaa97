/*
 * Runs the bonus-level loading screen. Each Show(true) resets the bar to zero width and starts a
 * coroutine that widens it and then raises onBonusLevelLoaded. It also adds two AnimationScript
 * components to this object. One scales the bonus letters in one after another, and the other
 * slides the level text up from below into its placed position. Awake must run before Show so the
 * bar's full size is known.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class BonusLoadingUi : UiPanelBase
    {
        public RectTransform loadingBar;
        public float animationSpeed = 2;
        /// <summary>
        /// The bar's designed size, read once in Awake, is the target for filling.
        /// </summary>
        private float _fullWidth, _height;
        private const float LoadingTime = 2f;
        public List<Transform> bonusLetters;
        public AnimationCurve bonusAnimCurve;
        public RectTransform levelText;

        public System.Action onBonusLevelLoaded;

        private void Awake()
        {
            var loaderSize = loadingBar.sizeDelta;
            _fullWidth = loaderSize.x;
            _height = loaderSize.y;
        }

        public override void Show(bool show)
        {
            base.Show(show);

            if (show)
            {
                // Width is set to zero before filling, so a second Show starts the bar again from
                // empty.
                loadingBar.sizeDelta = new Vector2(0, _height);
                StartCoroutine(LoadingBarFilling());
                CreateAnimationForBonusText();
                CreateAnimationForLevelText();
            }
        }

        private IEnumerator LoadingBarFilling()
        {
            var time = LoadingTime;

            while (true)
            {
                time -= Time.deltaTime;
                // The lerp factor is elapsed seconds, and Mathf.Lerp clamps it to 1. With
                // LoadingTime 2, the bar is full after one second and stays full until the
                // two-second timer runs out.
                loadingBar.sizeDelta = new Vector2(Mathf.Lerp(0, _fullWidth, LoadingTime - time), _height);

                if (time <= 0)
                    break;

                yield return null;
            }

            // The callback fires once, on the first frame where the countdown reaches zero or
            // below.
            onBonusLevelLoaded?.Invoke();
        }

        private void CreateAnimationForBonusText()
        {
            var animScript = gameObject.AddComponent<ToolScripts.AnimationScript>();
            animScript.animationCurve = bonusAnimCurve;
            animScript.loopType = ToolScripts.LoopType.Once;
            animScript.speedFactor = animationSpeed;
            animScript.animatePhysics = false;
            // The staggered delays put the letters at 0.2, 0.7, 1.2 and so on in animation time.
            // AnimationScript scales that time by speedFactor, here animationSpeed.
            var list = bonusLetters.Select((t, i) => new ToolScripts.AnimationData()
            {
                transform = t, animationType = ToolScripts.AnimationType.Scale, startValue = Vector3.zero,
                destValue = Vector3.one, localSpace = true, delayOnStart = i * 0.5f + 0.2f
            }).ToList();

            animScript.animations = list;
        }

        private void CreateAnimationForLevelText()
        {
            // The designed position is saved before the text is moved away, so it becomes the end
            // point of the slide.
            Vector3 destPos = levelText.position;
            // The start point is below the panel's center by 1.1 times the UI camera's
            // orthographic size, which is half the view height.
            levelText.position = transform.position - UiManager.Instance.uiCamera.orthographicSize * 1.1f * Vector3.up;
            var animScript = gameObject.AddComponent<ToolScripts.AnimationScript>();
            animScript.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            animScript.loopType = ToolScripts.LoopType.Once;
            animScript.speedFactor = 1.5f * animationSpeed;
            animScript.animatePhysics = false;
            var list = new List<ToolScripts.AnimationData>
            {
                new ToolScripts.AnimationData()
                {
                    // The start value is read after the move above, so the slide runs from the
                    // lowered point back to the saved position after a delay of 4.
                    transform = levelText, animationType = ToolScripts.AnimationType.Move, localSpace = false,
                    startValue = levelText.position, destValue = destPos, delayOnStart = 4
                }
            };

            animScript.animations = list;
        }
    }
}
