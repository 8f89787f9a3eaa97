/*
 * Drives the in-game HUD: level labels, the progress bar, the score and the start countdown. Init
 * subscribes to GamePlayManager's level and score events. Showing the panel starts a countdown
 * coroutine that steps through the countdown sprites and then raises onCountDownCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class GamePlayUi : UiPanelBase
    {
        public TextMeshProUGUI scoreText;
        
        public TextMeshProUGUI currentLevelText;
        public TextMeshProUGUI nextLevelText;
        public Image levelBarImage;

        public Image countDownImage;
        public List<Sprite> countDownSprites;

        public TextMeshProUGUI holdToRunText;

        public System.Action onCountDownCompleted;

        public override void Init()
        {
            base.Init();
            // The labels come from SeasonManager.CurrentSeason, not from the level argument, so
            // "next" is always the current season plus one.
            GamePlayManager.Instance.onLevelInitialized += level =>
            {
                currentLevelText.text = $"{SeasonManager.CurrentSeason}";
                nextLevelText.text = $"{SeasonManager.CurrentSeason + 1}";
                // The bar fill is the player's completed path length divided by the level's total
                // length, refreshed on level start and on each score change.
                levelBarImage.fillAmount = PlayerController.Instance.CompletedPathLength / LevelManager.Instance.TotalLevelLength;
            };
            
            GamePlayManager.Instance.onScoreChanged += score =>
            {
                levelBarImage.fillAmount = PlayerController.Instance.CompletedPathLength / LevelManager.Instance.TotalLevelLength;
                scoreText.text = $"{score}";
            };
        }

        public override void Show(bool show)
        {
            base.Show(show);

            if (show)
            {
                StartCoroutine(StartCountDown());
                // The hint shows only while GamePlayManager reports the game as not yet started.
                holdToRunText.gameObject.SetActive(!GamePlayManager.Instance.isGameStarted);
            }
        }

        private IEnumerator StartCountDown()
        {
            countDownImage.gameObject.SetActive(true);
            // Bonus levels count down faster, 0.4 seconds per sprite against 0.75.
            var countDownDelay = LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel ? 0.4f : 0.75f;
            foreach (var sprite in countDownSprites)
            {
                countDownImage.sprite = sprite;
                // The native size is reset for each sprite, so sprites of different sizes keep
                // their own proportions.
                countDownImage.SetNativeSize();
                countDownImage.transform.localScale = Vector3.one;
                // The image grows by half of the value passed to the callback, starting again from
                // scale 1 for each sprite.
                BasicCoroutineHandler.Instance.UpdateForSeconds(countDownDelay,
                    (time) => countDownImage.transform.localScale = Vector3.one * (1 + time * 0.5f), null);
                // The wait equals the scaling duration, so each sprite's growth ends as the next
                // sprite is shown.
                yield return new WaitForSeconds(countDownDelay);
            }

            countDownImage.gameObject.SetActive(false);
            onCountDownCompleted?.Invoke();
        }
    }
}
