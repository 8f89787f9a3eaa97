/*
 * Keeps one persistent game manager that builds the level list, tracks progress and gold, and
 * handles the player's choice at the end of a level. When loading finishes, InitGame reads the
 * statics FirebaseController left behind and parses its comma- and dot-separated strings into
 * levels, an ordering, win thresholds and exclusions. It merges these into allLevels, restores
 * completed level ids and gold from PlayerPrefs, and then notifies listeners. GetCurrentLevelData
 * returns the first level in allLevels whose id is not completed, so the order built in InitGame
 * is the play order. The update callbacks are forwarded to the onUpdate, onFixedUpdate and
 * onLateUpdate events.
 */
using System;
using System.Collections.Generic;
using AI;
using DataScripts;
using GameUI;
using ToolScripts.Extentions;
using UnityEngine;
using UnityEngine.Assertions;
using Random = UnityEngine.Random;

/// <summary>
/// Stored by SetUserActionOnFinish. Nothing has no case there, so choosing it only records the
/// value.
/// </summary>
public enum UserActionOnFinish
{
    Nothing,
    TryAgain,
    PlayBonusAgain,
    Exit,
    CompleteSeason,
    NextLevel
}

public class GameManager : MonoBehaviour
{
    public LevelData levelData;

    public static System.Action OnGameInitialized;

    /// <summary>
    /// Set by the first instance to wake; later copies destroy themselves in Awake.
    /// </summary>
    public static GameManager Instance;
    public UnityEvents onUpdate;
    public UnityEvents onLateUpdate;
    public UnityEvents onFixedUpdate;

    /// <summary>
    /// Cached in Awake before FixedUpdate starts rescaling Time.fixedDeltaTime, so the scaling
    /// always starts from the project's base step.
    /// </summary>
    private float _defaultFixedDeltaTime = 0f;
    public UserActionOnFinish UserActionOnFinish { get; private set; }

    /// <summary>
    /// Filled from PlayerPrefs in InitGame and appended by AddLevelToCompletedLevels; duplicates
    /// are kept.
    /// </summary>
    private readonly List<int> _completedLevelIds = new List<int>();

    /// <summary>
    /// The getter reads PlayerPrefs on every access, so _nickname is only a write-through copy. The
    /// setter needs a non-null value because it calls Equals on it, and it stores an empty string
    /// as Player1.
    /// </summary>
    public string Nickname
    {
        get => PlayerPrefs.GetString(PlayerPrefKeys.Nickname, "Player1");
        set
        {
            if (value.Equals(""))
                value = "Player1";
            _nickname = value;
            PlayerPrefs.SetString(PlayerPrefKeys.Nickname, _nickname);
        }
    }

    private string _nickname;
    public List<Level> allLevels;
    
    /// <summary>
    /// Level thresholds parsed in InitGame. The list is null until then, so GetWinCount must not
    /// run before InitGame.
    /// </summary>
    private List<int> LevelWinPoints { get; set; }

    /// <summary>
    /// Maps a level number to 1 or 2 by the threshold band it falls in: below the first threshold
    /// gives 1, and later bands alternate 2, 1, 2. With the default 3,10000, levels 0 to 2 give 1
    /// and levels 3 to 9999 give 2. Level 10000 and above reach the final return and also give 2.
    /// An empty list returns 2.
    /// </summary>
    public int GetWinCount(int level)
    {
        if (LevelWinPoints.Count > 0 && level < LevelWinPoints[0])
        {
            return 1;
        }
        
        for (int i = 1; i < LevelWinPoints.Count; i++)
        {
            if (level < LevelWinPoints[i] && level >= LevelWinPoints[i - 1])
            {
                return i % 2 == 0 ? 1 : 2;
            }
        }

        return 2;
    }

    /// <summary>
    /// Must run after FirebaseController has set its statics. With ValueTaken false it still
    /// proceeds on defaults but skips the AI start value. Each call appends the saved completed ids
    /// to _completedLevelIds again.
    /// </summary>
    private void InitGame()
    {
        // Covers values left null, or set to empty by Remote Config.
        if (string.IsNullOrEmpty(FirebaseController.LevelWinPoints))
        {
            FirebaseController.LevelWinPoints = "3,10000";
        }
        
        if (string.IsNullOrEmpty(FirebaseController.LevelInfo))
        {
            FirebaseController.LevelInfo =
                "101.21.22,102.13.13,103.15.17,104.19.26,105.24.24,106.23.11,107.5.6,108.2.2,109.14.9.10,110.16.16,111.21.18.22,112.25.25,113.29.29,114.30.31,115.32.33,116.13.15,117.17.26,118.19.24,119.5.2,120.9.18,121.22.16,122.25.29,123.30.32,124.31.33,125.17.11,126.15.23,127.24.26,128.21.19,129.22.13,130.5.16,131.14.25,132.6.2";
        }

        // Pushes config into other systems' statics once; later fetches do not reach them unless
        // InitGame runs again.
        GamePlayManager.GlobalSpeedMultiplier = FirebaseController.GlobalSpeedMultiplier;
        AdManager.interstitialCooldown = FirebaseController.InterstitialCooldown;
        AIController.DefaultAiMistakeRate = FirebaseController.DefaultAiMistakeRate;
        AIController.MinAiMistakeRate = FirebaseController.MinAiMistakeRate;

        FirebaseLevels firebaseLevels = new FirebaseLevels();

        try
        {
            // Each comma entry has the form id.obstacle.obstacle. For example, 101.21.22 gives
            // levelId 101 and obstacleIds 21 and 22. An entry with no dot keeps the default
            // levelId and gets no obstacles, and non-numeric obstacle parts are skipped.
            var levels = FirebaseController.LevelInfo.Split(',');

            foreach (string level in levels)
            {
                var stages = level.Split('.');
                var newLevel = new Level();
                newLevel.levelType = LevelType.NormalLevel;

                if (stages.Length > 1 && int.TryParse(stages[0], out var id))
                {
                    newLevel.levelId = id;
                }

                for (int j = 1; j < stages.Length; j++)
                {
                    if (int.TryParse(stages[j], out var obstacleId))
                        newLevel.obstacleIds.Add(obstacleId);
                }

                firebaseLevels.levels.Add(newLevel);
            }
        }
        catch (Exception e)
        {
            // Any exception drops every level parsed so far, so a partial list is never merged.
            Debug.LogWarning("LevelInfo: " + e.Message + " -- " + FirebaseController.LevelInfo);
            firebaseLevels = new FirebaseLevels();
        }

        // Without levelData, allLevels keeps whatever the serialized field holds.
        if (levelData)
        {
            allLevels = levelData.GeneratedLevels;
        }
        
        // LevelList gives, in order, the ids of LevelInfo levels to merge. Levels that are in
        // LevelInfo but absent from LevelList are never added.
        var firebaseLevelList = new List<int>();
        if (!string.IsNullOrEmpty(FirebaseController.LevelList))
        {
            try
            {
                var levelOrderList = FirebaseController.LevelList.Split(',');

                for (int i = 0; i < levelOrderList.Length; ++i)
                {
                    if (int.TryParse(levelOrderList[i], out var result))
                    {
                        firebaseLevelList.Add(result);
                    }
                    else
                    {
                        Debug.LogWarning("LevelList parse error: " + levelOrderList[i]);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("Level list error: " + FirebaseController.LevelList);
            }
        }

        if (firebaseLevels != null)
        {
            AddFireBaseLevels(firebaseLevels.levels, firebaseLevelList);
        }

        // Unparsable parts are logged and dropped, which shifts the bands that GetWinCount sees.
        var levelWinPointParts = FirebaseController.LevelWinPoints.Split(',');
        LevelWinPoints = new List<int>();
        foreach (var levelWinPointPart in levelWinPointParts)
        {
            if (int.TryParse(levelWinPointPart, out var result))
            {
                LevelWinPoints.Add(result);
            }
            else
            {
                Debug.LogWarning("Level win point error: " + levelWinPointPart);
            }
        }

        // A missing key yields -1, which parses like any id and is saved back with the list by
        // AddLevelToCompletedLevels.
        var completedLevelStrings = PlayerPrefs.GetString(PlayerPrefKeys.CompletedLevels, "-1").Split(',');
        foreach (var completedLevelString in completedLevelStrings)
        {
            if (int.TryParse(completedLevelString, out var result))
            {
                _completedLevelIds.Add(result);
            }
            else
            {
                Debug.LogWarning("Completed level id error : " + completedLevelString);
            }
        }

        // An empty string would split into one empty token and log a parse warning; -1 parses
        // cleanly instead.
        if (string.IsNullOrEmpty(FirebaseController.ExcludedLevelIds))
        {
            FirebaseController.ExcludedLevelIds = "-1";
        }

        // Exclusion runs after the merge, so it also removes Firebase levels. RemoveAll drops
        // every level that shares the id.
        var excludedLevelIdStrings = FirebaseController.ExcludedLevelIds.Split(',');
        foreach (var excludedLevelIdString in excludedLevelIdStrings)
        {
            if (int.TryParse(excludedLevelIdString, out var id))
            {
                allLevels.RemoveAll(level => level.levelId == id);
            }
            else
            {
                Debug.LogWarning("Excluded level id error : " + excludedLevelIdString);
            }
        }

        // Applied once, and only after a fetch has succeeded; if InitGame runs before that, this
        // call does not set the AI start value.
        if (!GamePlayManager.AiStartValueTaken && FirebaseController.ValueTaken)
        {
            GamePlayManager.SetAiPower(FirebaseController.AIStartValue);
            GamePlayManager.AiStartValueTaken = true;
        }

        // Season setup runs before OnGameInitialized fires, so listeners run after
        // SeasonManager.Initialize.
        SeasonManager.Instance.Initialize();

        OnGameInitialized?.Invoke();
        // _goldCount starts at 0, so a saved count of 0 matches it and the setter neither writes
        // nor raises GoldCountChanged. The default of 50 for a new player does both.
        GoldCount = PlayerPrefs.GetInt(PlayerPrefKeys.GoldCount, 50);
        

        ThemeManager.Instance.ChangeTheme();
    }

    /// <summary>
    /// Resolves each ordered id to the first matching level, or null when none matches, and inserts
    /// them into allLevels starting at index 0, or at 100 when StartFromRandomLevels is on. The
    /// index also counts skipped nulls: the order 105,999,102 with 999 missing inserts 105 at 0 and
    /// 102 at 2. List.Insert throws when the index exceeds allLevels.Count, so with the 100 offset
    /// allLevels needs at least 100 entries.
    /// </summary>
    public void AddFireBaseLevels(List<Level> firebaseLevels, List<int> fireBaseLevelsOrder)
    {
        List<Level> firebaseLevelsSortedList = new List<Level>();
        foreach (var levelId in fireBaseLevelsOrder)
        {
            firebaseLevelsSortedList.Add(firebaseLevels.Find(level => level.levelId == levelId));
        }

        int levelIdPlusing = FirebaseController.StartFromRandomLevels ? 100 : 0;

        for (int i = 0; i < firebaseLevelsSortedList.Count; i++)
        {
            if (firebaseLevelsSortedList[i] != null)
                allLevels.Insert(i + levelIdPlusing, firebaseLevelsSortedList[i]);
        }
    }

    public void LoadingFinished()
    {
        InitGame();
    }

    public static Action<int> GoldCountChanged;

    /// <summary>
    /// Setting the same value does nothing; otherwise the value is saved to PlayerPrefs and
    /// GoldCountChanged receives the new total.
    /// </summary>
    public int GoldCount
    {
        get => _goldCount;
        set
        {
            if (value == _goldCount)
                return;
            _goldCount = value;
            PlayerPrefs.SetInt(PlayerPrefKeys.GoldCount, _goldCount);
            GoldCountChanged?.Invoke(_goldCount);
        }
    }

    private int _goldCount;

    /// <summary>
    /// Exactly two ranks earn gold: rank + 3 - totalPlayerCount maps rank total-2 to 1 (50 gold)
    /// and rank total-1 to 2 (30 gold). With 5 players, rank 3 gives 50, rank 4 gives 30 and rank 5
    /// gives 0.
    /// </summary>
    public static int GetEarnedGoldCountForRank(int rank, int totalPlayerCount)
    {
        int refactoredRank = rank + 3 - totalPlayerCount;

        return refactoredRank switch
        {
            1 => 50,
            2 => 30,
            _ => 0
        };
    }

    /// <summary>
    /// Rewrites the whole saved list each time as comma-joined ids, the format InitGame splits.
    /// Index 0 always exists here because the id was just added.
    /// </summary>
    public void AddLevelToCompletedLevels(int levelId)
    {
        _completedLevelIds.Add(levelId);
        string save = _completedLevelIds[0].ToString();
        for (int i = 1; i < _completedLevelIds.Count; i++)
        {
            save += $",{_completedLevelIds[i]}";
        }

        PlayerPrefs.SetString(PlayerPrefKeys.CompletedLevels, save);
    }

    /// <summary>
    /// Returns the first level in allLevels order whose id is not completed. Once all are completed
    /// it falls back to RandomItem, and it returns null only when allLevels is empty.
    /// </summary>
    public Level GetCurrentLevelData()
    {
        foreach (var levelData in allLevels)
        {
            if (!_completedLevelIds.Contains(levelData.levelId))
            {
                return levelData;
            }
        }

        if (allLevels.Count > 0)
        {
            return allLevels.RandomItem();
        }

        Debug.LogWarning("There is no levels");
        return null;
    }

    /// <summary>
    /// Linear search that returns the first level with the id, or null.
    /// </summary>
    public Level GetLevelWithID(int id)
    {
        for (int i = 0; i < allLevels.Count; i++)
        {
            if (allLevels[i].levelId == id)
            {
                return allLevels[i];
            }
        }

        return null;
    }

    public void SetUserActionOnFinish(UserActionOnFinish userAction)
    {
        this.UserActionOnFinish = userAction;


        switch (userAction)
        {
            case UserActionOnFinish.TryAgain:
                // Shows an interstitial on stage 0 or when SeasonRewardedStatus is off, and a
                // rewarded ad otherwise. Both paths rebuild the current level and call
                // StartSearching(false) only inside the ad callback.
                if (SeasonManager.CurrentStage == 0 || !FirebaseController.SeasonRewardedStatus)
                {
                    AdManager.instance.showInterstitial(() =>
                    {
                        GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());
                        GamePlayManager.Instance.StartSearching(false);
                    });
                }
                else
                {
                    AdManager.instance.showRewarded(() =>
                    {
                        GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());
                        GamePlayManager.Instance.StartSearching(false);
                    });
                }

                break;
            case UserActionOnFinish.PlayBonusAgain:
                // Bonus replay shows no ad, and RestartBonusLevel is set before LoadBonusLevel
                // runs.
                SeasonManager.Instance.RestartBonusLevel = true;
                GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());
                GamePlayManager.Instance.LoadBonusLevel();
                break;
            case UserActionOnFinish.CompleteSeason:
                // The rate-us panel shows at most once, on Android from season 3, tracked by the
                // ratUsShown pref. Otherwise an interstitial runs with no callback, so the level
                // setup below runs at once rather than after the ad.
                if (SeasonManager.CurrentSeason >= 3 && PlayerPrefs.GetInt("ratUsShown", 0) == 0 &&
                    Application.platform is RuntimePlatform.Android)
                {
                    PlayerPrefs.SetInt("ratUsShown", 1);
                    UiManager.Instance.rateUsPanel.SetActive(true);
                }
                else
                {
                    AdManager.instance.showInterstitial(null);
                }

                ThemeManager.Instance.ChangeTheme();
                GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());
                UiManager.Instance.ShowPanel(UiManager.UiPanelType.MainPanel);
                break;
            case UserActionOnFinish.NextLevel:
                // Same as the interstitial path of TryAgain, except that StartSearching receives
                // true.
                AdManager.instance.showInterstitial(() =>
                {
                    GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());
                    GamePlayManager.Instance.StartSearching(true);
                });
                break;

            case UserActionOnFinish.Exit:
                // Clears the RestartBonusLevel flag that PlayBonusAgain sets, then returns to the
                // main panel without waiting for the ad.
                AdManager.instance.showInterstitial(null);
                SeasonManager.Instance.RestartBonusLevel = false;
                GamePlayManager.Instance.InitializeLevel(0, GetCurrentLevelData());
                UiManager.Instance.ShowPanel(UiManager.UiPanelType.MainPanel);
                break;
        }
    }

    public bool DEVELOPMENT_MODE()
    {
        return false;
    }

    [SerializeField] private bool devMode;

    /// <summary>
    /// Only the first instance survives and persists across scenes; a duplicate returns before it
    /// changes frame rate or timing. Setting filterLogType to Warning hides every Debug.Log call,
    /// including FirebaseController's, while warnings and errors still show.
    /// </summary>
    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        _defaultFixedDeltaTime = Time.fixedDeltaTime;
        Debug.unityLogger.filterLogType = LogType.Warning;
    }

    private void Update()
    {
        onUpdate?.Invoke();
    }

    private void FixedUpdate()
    {
        // Keeps physics steps per real second constant under slow motion. With a base step of 0.02
        // and timeScale 0.5, the step becomes 0.01, which is still 50 steps per real second.
        Time.fixedDeltaTime = Time.timeScale * _defaultFixedDeltaTime;
        onFixedUpdate?.Invoke();
    }

    private void LateUpdate()
    {
        onLateUpdate?.Invoke();
    }
}
