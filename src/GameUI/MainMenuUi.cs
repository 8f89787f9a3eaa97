/*
 * Sets up the main menu. Init adds a pointer-down trigger to the tap-to-start area. That trigger
 * loads the bonus level when SeasonManager says so, and otherwise starts a player search. Init
 * also binds the nickname field to GameManager.Nickname, copies gold-count changes into the gold
 * text and wires the store buttons. Opening the store hides and disables the main panel through
 * its CanvasGroup, and closing the store restores it. The bonus-level title and the progress bar
 * are swapped on Init and on every Show, so they follow the current season state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameUI
{
    public class MainMenuUi : UiPanelBase
    {
        public GameObject progressBarScript;
        public GameObject bonusLevelTitle;
        public EventTrigger tapToStartTrigger;
        public TMP_InputField nickNameInputField;
        public GameObject mainPanel;
        public Button openStoreButton;
        public Button closeStoreButton;
        
        public TextMeshProUGUI goldText;

        public override void Init()
        {
            base.Init();
            
            // PointerDown fires as soon as the area is touched, without waiting for a release.
            EventTrigger.Entry downEntry = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerDown
            };
            downEntry.callback.AddListener((eventData) =>
            {
                Debug.Log("processing 1");
                // The bonus level takes priority over matchmaking, and returning stops the search
                // from starting as well.
                if (SeasonManager.Instance.ShouldGoBonusLevel())
                {
                    GamePlayManager.Instance.LoadBonusLevel();
                    return;
                }
                GamePlayManager.Instance.StartSearching(false);
            });
            
            this.tapToStartTrigger.triggers.Add(downEntry);
            this.nickNameInputField.text = GameManager.Instance.Nickname;
            this.nickNameInputField.onEndEdit.AddListener((nickname) =>
            {
                GameManager.Instance.Nickname = nickname;
                // The field is refreshed from GameManager.Nickname, so it shows the stored value
                // rather than the raw input.
                this.nickNameInputField.text = GameManager.Instance.Nickname;
            });
            GameManager.GoldCountChanged += goldCount =>
            {
                this.goldText.text = goldCount.ToString();
            };
            StoreManager.Instance.InitializeStore();
            this.openStoreButton.onClick.AddListener(this.OpenStore);
            this.closeStoreButton.onClick.AddListener(this.CloseStore);
            
            // The menu starts with the store closed and the main panel visible and interactive.
            this.CloseStore();
            this.CheckForBonusLevel();
        }

        public override void Show(bool value)
        {
            base.Show(value);
            this.CheckForBonusLevel();
        }

        public void CheckForBonusLevel()
        {
            // Exactly one of the bonus title and the progress bar is visible at a time.
            if (SeasonManager.Instance.ShouldGoBonusLevel())
            {
                this.bonusLevelTitle.SetActive(true);
                this.progressBarScript.SetActive(false);
            }
            else
            {
                this.bonusLevelTitle.SetActive(false);
                this.progressBarScript.SetActive(true);
            }
        }

        private void OpenStore()
        {
            StoreManager.Instance.Show(true);
            // Alpha alone only hides the panel. Turning off interactable and blocksRaycasts also
            // stops the hidden panel, including the tap-to-start trigger, from taking input while
            // the store is open.
            var cavasGroup = this.mainPanel.GetComponent<CanvasGroup>();
            cavasGroup.alpha = 0;
            cavasGroup.interactable = false;
            cavasGroup.blocksRaycasts = false;
        }
        
        private void CloseStore()
        {
            StoreManager.Instance.Show(false);
            var cavasGroup = this.mainPanel.GetComponent<CanvasGroup>();
            cavasGroup.alpha = 1;
            cavasGroup.interactable = true;
            cavasGroup.blocksRaycasts = true;
        }
    }
}
