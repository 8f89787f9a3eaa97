/*
 * Shows the results at the end of a bonus level and passes the player's choice to GameManager.
 * Init wires the two buttons once. SetupPanel fills the texts from an actor count and hides the
 * replay button when no rewarded ad is ready.
 */
using TMPro;
using UnityEngine.UI;

namespace GameUI
{
    public class BonusFinishUi : UiPanelBase
    {
        public TextMeshProUGUI goldCountText;
        public Button raceAgainButton;
        public Button exitButton;
        public TextMeshProUGUI actorCountText;
        public TextMeshProUGUI goldPerActorText;

        public override void Init()
        {
            // Replaying depends on a rewarded ad: the finish action is set only from the ad's
            // callback.
            raceAgainButton.onClick.AddListener(() =>
            {
                AdManager.instance.showRewarded(
                    () => { GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.PlayBonusAgain); });
            });
            exitButton.onClick.AddListener(() => GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.Exit));
        }

        public void SetupPanel(int actorCount)
        {
            goldPerActorText.text = $"= {FirebaseController.BonusLevelGoldPerActor}";
            // Total gold is actor count times gold per actor, e.g. 12 actors at 5 gold each shows
            // 60.
            goldCountText.text = (actorCount * FirebaseController.BonusLevelGoldPerActor).ToString();
            actorCountText.text = actorCount.ToString();
            raceAgainButton.gameObject.SetActive(AdManager.instance.isRewardedReady());
        }
    }
}
