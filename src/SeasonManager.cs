/*
 * Keeps season progress in PlayerPrefs, with seasons from 1 and stages from 0. ProcessGameFinish
 * advances or fails the stage after each normal race. The season-completed event and the stage
 * reset after a failure wait for the next onLevelInitialized. Initialize must be called after
 * GamePlayManager.Instance exists, since it subscribes to that event. ShouldGoBonusLevel chooses
 * whether the next level is a bonus level.
 */
using System;
using DataScripts;
using GameUI;
using UnityEngine;

public class SeasonManager : MonoBehaviour
{
    public static SeasonManager Instance { get; private set; }

    public static int CurrentSeason
    {
        get => PlayerPrefs.GetInt(PlayerPrefKeys.CurrentSeason, 1);
        set => PlayerPrefs.SetInt(PlayerPrefKeys.CurrentSeason, value);
    }

    public static int CurrentStage
    {
        get => PlayerPrefs.GetInt(PlayerPrefKeys.CurrentStage, 0);
        set => PlayerPrefs.SetInt(PlayerPrefKeys.CurrentStage, value);
    }

    /// <summary>
    /// A season holds as many stages as GameManager's win count for it.
    /// </summary>
    public static int StageCountInCurrentSeason => GameManager.Instance.GetWinCount(CurrentSeason);

    public bool RestartBonusLevel { get; set; }
    public GameFinishState GameFinishState { get; private set; }

    public Action<Level, int> OnGameFinishProcessed;
    public Action<int> OnStageCompleted;
    public Action<int> OnSeasonCompleted;
    public Action<int> OnSeasonFailed;

    /// <summary>
    /// Set in ProcessGameFinish and consumed on the next level initialization.
    /// </summary>
    private bool _seasonCompletedPending;
    private bool _seasonFailedPending;

    private void Awake()
    {
        Instance = this;
    }

    public void Initialize()
    {
        GamePlayManager.Instance.onLevelInitialized += OnLevelInitialized;
    }

    public bool ShouldGoBonusLevel()
    {
        // For example, with a frequency of 3, seasons 3, 6, 9 each get one bonus level unless
        // RestartBonusLevel is set.
        return FirebaseController.BonusLevelOn &&
               (RestartBonusLevel ||
                (CurrentSeason % FirebaseController.BonusModeFrequency == 0 &&
                 PlayerPrefs.GetInt(PlayerPrefKeys.LastPlayedBonusLevelSeason, 0) != CurrentSeason));
    }

    /// <summary>
    /// Last place fails the season's stage; any other place advances it. OnStageCompleted is raised
    /// before OnGameFinishProcessed so the progress bar fill has started when the finish screen waits
    /// for it to end.
    /// </summary>
    public void ProcessGameFinish(Level level, int rank)
    {
        if (rank == GamePlayManager.Instance.GetActivePlayerCount())
        {
            GameFinishState = GameFinishState.Failed;
            _seasonFailedPending = true;
            // The failure event fires now; any reset of the stage waits for the next level.
            OnSeasonFailed?.Invoke(CurrentSeason);
        }
        else
        {
            CurrentStage++;
            // For example, with 5 stages, finishing from stage 4 reaches 5, so the season
            // increments and the stage goes back to 0.
            if (CurrentStage >= StageCountInCurrentSeason)
            {
                CurrentSeason++;
                CurrentStage = 0;
                GameFinishState = GameFinishState.SeasonCompleted;
                _seasonCompletedPending = true;
            }
            else
            {
                GameFinishState = GameFinishState.LevelCompleted;
            }

            // After a season completes this passes 0.
            OnStageCompleted?.Invoke(CurrentStage);
        }

        OnGameFinishProcessed?.Invoke(level, rank);
    }

    private void OnLevelInitialized(Level level)
    {
        if (_seasonCompletedPending)
        {
            _seasonCompletedPending = false;
            OnSeasonCompleted?.Invoke(CurrentSeason);
        }

        if (_seasonFailedPending)
        {
            _seasonFailedPending = false;
            if (FirebaseController.SeasonRewardedStatus &&
                GameManager.Instance.UserActionOnFinish != UserActionOnFinish.TryAgain)
            {
                // The stage resets only when the rewarded flag is on and the user did not choose
                // TryAgain; otherwise the stage is kept.
                CurrentStage = 0;
            }
        }
    }
}
