/*
 * A singleton that switches between UI panels in response to game events. Awake keeps the first
 * instance and destroys any later copy. It then registers the panels in an order that must match
 * UiPanelType and subscribes to events on SeasonManager, GamePlayManager and the panels, so those
 * managers' Instance properties must already be set. Start initializes every panel and shows the
 * main panel. ShowPanel shows only the panel whose list index equals the enum value and records
 * the panel shown before it, so that Previous can go back one step.
 */
using System.Collections.Generic;
using DataScripts;
using ToolScripts.Extentions;
using UnityEngine;

namespace GameUI
{
    public class UiManager : MonoBehaviour
    {
        public static UiManager Instance { get; private set; }

        public enum UiPanelType
        {
            MainPanel,
            SearchPanel,
            BonusLoading,
            GamePlay,
            LevelCompleted,
            BonusCompleted,
            Settings,
            /// <summary>
            /// Not a real panel: ShowPanel treats it as a request to return to the panel shown
            /// before the current one.
            /// </summary>
            Previous
        }
        
        public Camera uiCamera;
        /// <summary>
        /// Each panel's position in this list equals its UiPanelType value.
        /// </summary>
        private List<UiPanelBase> _uiPanels;

        public MainMenuUi mainMenuUi;
        public SearchingUi searchingUi;
        public BonusLoadingUi bonusLoadingUi;
        public GamePlayUi gamePlayUi;
        public LevelCompletedUi levelCompletedUi;
        public BonusFinishUi bonusCompletedUi;
        public SettingsPanel settingsPanel;
        public GameObject rateUsPanel;
        private UiPanelType _previousPanelType;
        private UiPanelType _currentPanelType;

        private void Awake()
        {
            // A duplicate destroys itself before subscribing, so events are not handled twice.
            if (Instance)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            // The order must match UiPanelType: MainPanel is 0, SearchPanel 1, and so on up to
            // Settings at 6.
            _uiPanels = new List<UiPanelBase>()
            {
                mainMenuUi,
                searchingUi,
                bonusLoadingUi,
                gamePlayUi,
                levelCompletedUi,
                bonusCompletedUi,
                settingsPanel
            };
            
            SeasonManager.Instance.OnGameFinishProcessed += OnGameFinished;
            
            GamePlayManager.Instance.onSearchingStarted += OnSearchingStarted;
            GamePlayManager.Instance.onLoadBonusLevelCalled += LoadBonusLevel;
            GamePlayManager.Instance.onBonusLevelCompleted += OnBonusLevelFinished;
            
            gamePlayUi.onCountDownCompleted += () => GamePlayManager.Instance.StartGame();
            bonusLoadingUi.onBonusLevelLoaded += () => ShowPanel(UiPanelType.GamePlay);
        }

        private void OnDestroy()
        {
            // Only the live instance clears the static field, so a destroyed duplicate cannot
            // clear it.
            if(Instance == this)
                Instance = null;
        }

        private void Start()
        {
            Initialize();
            ShowPanel(UiPanelType.MainPanel);
            // Each initialized level brings the UI back to the main panel.
            GamePlayManager.Instance.onLevelInitialized += (level) => ShowPanel(UiPanelType.MainPanel);
        }

        private void OnSearchingStarted()
        {
            ShowPanel(UiPanelType.SearchPanel);
            // The gameplay panel appears in the callback that searchingUi calls when searching
            // finishes.
            searchingUi.StartSearching(() => { ShowPanel(UiPanelType.GamePlay); });
        }

        private void LoadBonusLevel()
        {
            ShowPanel(UiPanelType.BonusLoading);
        }

        private void OnGameFinished(Level level, int rank)
        {
            ShowPanel(UiPanelType.LevelCompleted);
            levelCompletedUi.UpdateFinishUi(level,rank);
        }

        private void OnBonusLevelFinished(int completedActor)
        {
            bonusCompletedUi.SetupPanel(completedActor);
            ShowPanel(UiPanelType.BonusCompleted);
        }

        public void Initialize()
        {
            foreach (var uiPanel in _uiPanels)
                uiPanel.Init();
        }

        public void ShowPanel(UiPanelType panelType)
        {
            if (panelType == UiPanelType.Previous)
            {
                // If Previous were stored here, it falls back to MainPanel, so the recursive call
                // always targets a real panel.
                if(_previousPanelType == UiPanelType.Previous)
                    _previousPanelType = UiPanelType.MainPanel;
                ShowPanel(_previousPanelType);
                return;
            }

            // Going back also records the current panel, so with Settings opened from Main,
            // Previous shows Main, and a second Previous shows Settings again.
            _previousPanelType = _currentPanelType;
            _currentPanelType = panelType;
            
            for (var i = 0; i < _uiPanels.Count; i++)
                    _uiPanels[i].Show(i == (int) panelType);
        }

        public void GoToStorePage()
        {
            // Opens a fixed external store page through the platform's URL handler.
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.slippy.linerusher");
        }
    }
}
