/*
 * Drives the level-end screen. Init wires each button to report a UserActionOnFinish to
 * GameManager, and both try-again buttons report TryAgain. UpdateFinishUi fills the leaderboard,
 * hides every outcome button and the triangle marker, and shows the earned gold. It then waits for
 * the progress bar's fill before UpdateProcessButton picks a button from the season's finish
 * state. That method also moves the triangle to the bar's current end. The exit listener is
 * rebuilt on each finish so a completed season can make exit report CompleteSeason.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class LevelCompletedUi : UiPanelBase
    {
        public ProgressBarScript progressBarScript;
        
        public Button tryAgainButton;
        public Button tryAgainWithVideoButton;
        public Button nextLevelButton;
        public Button exitButton;
        public Button completeSeasonButton;

        public RectTransform triangle;

        public LeaderboardPanel leaderboardPanel;

        public GameObject earnedGoldPanel;
        public TextMeshProUGUI earnedGoldText;
        
        public override void Init()
        {
            this.nextLevelButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.NextLevel);
            });
            this.tryAgainButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.TryAgain);
            });
            this.tryAgainWithVideoButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.TryAgain);
            });
            this.exitButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.Exit);
            });
            this.completeSeasonButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
            });
        }

        public void SetNextLeaderBoardItem(int rank,string username,bool isMyPlayer = false)
        {
            
        }
        public void UpdateFinishUi(DataScripts.Level level,int rank)
        {
            // The leaderboard is filled first; every outcome button then starts hidden until
            // UpdateProcessButton picks one.
            this.leaderboardPanel.LevelFinished();
            this.tryAgainButton.gameObject.SetActive(false);
            this.tryAgainWithVideoButton.gameObject.SetActive(false);
            this.completeSeasonButton.gameObject.SetActive(false);
            this.nextLevelButton.gameObject.SetActive(false);
            this.triangle.gameObject.SetActive(false);
            
            // Gold depends on both the finishing rank and the number of active players.
            var gainedGold = GameManager.GetEarnedGoldCountForRank(rank,GamePlayManager.Instance.GetActivePlayerCount());
            this.earnedGoldText.text = gainedGold.ToString();
            // The gold panel appears only for a positive amount and only while BonusLevelOn is
            // false; the text is set even when the panel stays hidden.
            this.earnedGoldPanel.SetActive(gainedGold > 0 && FirebaseController.BonusLevelOn == false);

            // The wait ends once the bar's fill animation, if one runs, has finished.
            BasicCoroutineHandler.Instance.WaitUntil(() => !this.progressBarScript.FillAnimRunning, this.UpdateProcessButton);
        }

        private void UpdateProcessButton()
        {
            this.triangle.gameObject.SetActive(true);
            // The exit listeners are cleared before one is added, so listeners from earlier
            // finishes do not stack. Exit reports Exit unless the SeasonCompleted case below
            // replaces the listener.
            this.exitButton.onClick.RemoveAllListeners();
            this.exitButton.onClick.AddListener(() =>
            {
                GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.Exit);
            });
            switch (SeasonManager.Instance.GameFinishState)
            {
                case GameFinishState.Failed:
                    // On failure, the plain retry shows at stage 0 or when SeasonRewardedStatus is
                    // false. Otherwise the video retry shows only if a rewarded ad is ready. If
                    // neither holds, only exit is offered.
                    if(SeasonManager.CurrentStage == 0 || FirebaseController.SeasonRewardedStatus == false)
                        this.tryAgainButton.gameObject.SetActive(true);
                    else if(SeasonManager.CurrentStage>0 && AdManager.instance.isRewardedReady())
                        this.tryAgainWithVideoButton.gameObject.SetActive(true);
                    break;
                case GameFinishState.LevelCompleted:
                    this.nextLevelButton.gameObject.SetActive(true);
                    break;
                case GameFinishState.SeasonCompleted:
                    this.completeSeasonButton.gameObject.SetActive(true);
                    // In a completed season, exit does the same as the complete-season button.
                    this.exitButton.onClick.RemoveAllListeners();
                    this.exitButton.onClick.AddListener(() =>
                    {
                        GameManager.Instance.SetUserActionOnFinish(UserActionOnFinish.CompleteSeason);
                    });
                    break;
            }

            // Only x follows the bar's end; y and z stay where the triangle was. This runs after
            // the fill wait, so a newly added segment is already in place.
            var position = this.triangle.position; 
            position.x = this.progressBarScript.GetCurrentBarPosition().x;
            this.triangle.position = position;
        }
    }
}
