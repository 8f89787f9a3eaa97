/*
 * Runs an AI racer each frame during a normal level: it moves along its current stage, stops in
 * front of an obstacle unless a mistake was drawn for it, and jumps at a swing. The chance of a
 * mistake depends on the AI power saved by GamePlayManager.
 */
using Anims;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// An opponent that runs by itself and waits at obstacles, unless it makes a mistake.
    /// </summary>
    public class AIController : ActorControllerBase
    {
        /// <summary>
        /// With AiPower 0, MistakeRate is this value (0.1). Mathf.Lerp clamps its factor to 0–1, so
        /// at MaxAiPower the rate is MinAiMistakeRate (0.2).
        /// </summary>
        public static float DefaultAiMistakeRate = 0.1f;
        public static float MinAiMistakeRate = 0.2f;

        private Collider _lastObstacle;
        private bool _mistakeOnLastObstacle;
        private float _onSwingTime;

        private static float MistakeRate => Mathf.Lerp(DefaultAiMistakeRate, MinAiMistakeRate,
            GamePlayManager.AiPower / (float)FirebaseController.MaxAiPower);

        public void SetOpacity(float alpha)
        {
            // Renderer.material gives this renderer its own material instance, so only this
            // character's alpha changes.
            var material = SelectedCharacter.meshRenderer.material;
            var color = material.color;
            color.a = alpha;
            material.color = color;
        }

        private void Update()
        {
            if (!GamePlayManager.Instance.isGameStarted ||
                LevelManager.Instance.CurrentLevel.levelType != LevelType.NormalLevel ||
                !IsActive || IsLevelCompleted)
            {
                return;
            }

            if (CurrentStage.GetAnimationDataForDistance(CurrentDistanceInStage).moveType == MoveType.swing)
            {
                var swingAnim = SelectedCharacter.GetComponent<SwingAnim>();
                // Counts seconds spent in the OnSwing state and resets to 0 in any other state.
                _onSwingTime = swingAnim.swingState == SwingAnim.SwingState.OnSwing ? _onSwingTime + Time.deltaTime : 0;
                // Jumps when the swing is waiting, or after about one second on it, so an AI never
                // stays stuck on a swing.
                if (swingAnim.swingState == SwingAnim.SwingState.Waiting || _onSwingTime >= 1)
                {
                    JumpToSwing();
                }
            }
            else if (Physics.Raycast(SelectedCharacter.InnerGameObject.transform.position + Vector3.up * 0.5f, transform.forward,
                         out var hit, 1.5f) && hit.collider.transform.CompareTag("Obstacle"))
            {
                // The mistake is drawn once per obstacle, not once per frame.
                if (hit.collider != _lastObstacle)
                {
                    _lastObstacle = hit.collider;
                    _mistakeOnLastObstacle = Random.value < MistakeRate;
                }

                // On a mistake the code falls through to MoveActor below, and the AI runs into the
                // obstacle.
                if (!_mistakeOnLastObstacle)
                {
                    StopActor();
                    return;
                }
            }

            CurrentStage.MoveActor(this, actorSpeed * GamePlayManager.GlobalSpeedMultiplier * Time.deltaTime);
        }
    }
}
