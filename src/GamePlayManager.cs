/*
 * Acts as the scene-wide race coordinator. GameManager's initialization event builds the current
 * level at stage 0. InitializeLevel rebuilds the track through LevelManager, resets every actor
 * and raises onLevelInitialized. StartGame sets isGameStarted, and both controllers and Update
 * check it. Each actor's finish appends it to the shared finish list. LevelCompleted reads the
 * player's place from that list, and the result raises or lowers AI power, which sets how often
 * AIs make mistakes.
 */
using System;
using System.Collections.Generic;
using AI;
using DataScripts;
using UnityEngine;

/// <summary>
/// Runs a race: builds the level, resets the actors, records the finish order and settles the
/// result of normal and bonus levels.
/// </summary>
public class GamePlayManager : MonoBehaviour
{
    public static GamePlayManager Instance;

    /// <summary>
    /// Multiplies the per-frame move distance of the player and of every AI.
    /// </summary>
    public static float GlobalSpeedMultiplier = 1;
    /// <summary>
    /// -1 means no override; otherwise every respawn sends the actor back to this stage.
    /// </summary>
    public static int StartStageFrom = -1;

    public static bool AiStartValueTaken
    {
        get => PlayerPrefs.GetInt(PlayerPrefKeys.AiStartValueTaken, 0) == 1;
        set => PlayerPrefs.SetInt(PlayerPrefKeys.AiStartValueTaken, value ? 1 : 0);
    }

    /// <summary>
    /// Defaults to 0 when nothing is saved.
    /// </summary>
    public static int AiPower => PlayerPrefs.GetInt(PlayerPrefKeys.AiPower, 0);

    public static void SetAiPower(int power)
    {
        // Clamped to the range 0..MaxAiPower, so a loss at power 0 leaves it at 0.
        PlayerPrefs.SetInt(PlayerPrefKeys.AiPower, Mathf.Clamp(power, 0, FirebaseController.MaxAiPower));
    }

    public List<StageScript> stages;
    public List<StageScript> bonusStages;
    public Level bonusLevel;
    /// <summary>
    /// The player first, then the AIs.
    /// </summary>
    public List<ActorControllerBase> actors;
    public GameObject waterGameObject;
    public float actorRespawnTime;
    public bool isGameStarted;

    public Action<Level> onLevelInitialized;
    public Action onSearchingStarted;
    public Action onLoadBonusLevelCalled;
    public Action<int> onBonusLevelCompleted;
    public Action<int> onScoreChanged;

    /// <summary>
    /// Holds the finish order, with index 0 as the first to finish. InitializeLevel empties it.
    /// </summary>
    private readonly List<ActorControllerBase> _finishedPlayers = new List<ActorControllerBase>();

    private void Awake()
    {
        Instance = this;
        GameManager.OnGameInitialized += OnGameInitialized;
    }

    private void OnDestroy()
    {
        GameManager.OnGameInitialized -= OnGameInitialized;
    }

    private void Start()
    {
        foreach (var actor in actors)
        {
            // Subscribed once, so the handlers carry over between levels. Each lambda captures its
            // own actor from the loop.
            actor.onActorCompletedLevel += () => _finishedPlayers.Add(actor);
        }
    }

    private void OnGameInitialized()
    {
        InitializeLevel(0, GameManager.Instance.GetCurrentLevelData());
    }

    private void Update()
    {
        if (!isGameStarted || LevelManager.Instance.CurrentLevel.levelType != LevelType.NormalLevel)
        {
            return;
        }

        var player = PlayerController.Instance;
        // Place starts at 1 and rises for each other active actor that has finished, or that has
        // gone further while the player has not finished. For example, with three active AIs, one
        // finished and one ahead, the place is 3.
        var place = 1;
        foreach (var actor in GetActiveActors())
        {
            if (actor == player)
            {
                continue;
            }

            if (_finishedPlayers.Contains(actor) ||
                (!player.IsLevelCompleted && actor.CompletedPathLength > player.CompletedPathLength))
            {
                place++;
            }
        }

        onScoreChanged?.Invoke(place);
    }

    public void InitializeLevel(int stage, Level level)
    {
        isGameStarted = false;
        // Cleared before the new level is built, so ranks from an earlier race never carry over.
        _finishedPlayers.Clear();
        LevelManager.Instance.CreateLevel(level);

        foreach (var actor in actors)
        {
            actor.IsLevelCompleted = false;
            actor.SetCurrentStage(stage);
            actor.ResetActor();
            // An AI keeps its name across levels; only an empty name gets a random one here.
            if (actor is AIController && string.IsNullOrEmpty(actor.playerData.name))
            {
                actor.playerData.name = FakeNicknames.GetRandomName();
            }
        }

        PlayerController.Instance.playerData.name = GameManager.Instance.Nickname;
        PlayerController.Instance.SetVisible(true);

        onLevelInitialized?.Invoke(level);
    }

    public void StartSearching(bool newOpponents)
    {
        PlayerController.Instance.playerData.name = GameManager.Instance.Nickname;
        if (newOpponents)
        {
            foreach (var actor in actors)
            {
                if (actor is AIController)
                {
                    // New opponents are shown by giving every AI a fresh name, even one it already
                    // has.
                    actor.playerData.name = FakeNicknames.GetRandomName();
                }
            }
        }

        onSearchingStarted?.Invoke();
    }

    public void LoadBonusLevel()
    {
        InitializeLevel(0, bonusLevel);
        onLoadBonusLevelCalled?.Invoke();
    }

    public void StartGame()
    {
        isGameStarted = true;
    }

    public List<ActorControllerBase> GetFinishedPlayers() => _finishedPlayers;

    /// <summary>
    /// Only actors whose own GameObject is active count for ranking and for the last-place check.
    /// </summary>
    public List<ActorControllerBase> GetActiveActors() => actors.FindAll(actor => actor.gameObject.activeSelf);

    public int GetActivePlayerCount() => GetActiveActors().Count;

    /// <summary>
    /// Called when the player finishes, after it has been added to the finish order. Last place
    /// fails.
    /// </summary>
    public void LevelCompleted()
    {
        isGameStarted = false;
        // Gives a 1-based finishing position.
        var rank = _finishedPlayers.IndexOf(PlayerController.Instance) + 1;
        var activePlayerCount = GetActivePlayerCount();
        var level = LevelManager.Instance.CurrentLevel;

        // For example, with 4 active actors a rank of 4 loses and a rank of 3 wins.
        if (rank == activePlayerCount)
        {
            AnalyticsManager.instance.SendLoseEvent(level.levelId);
            SetAiPower(AiPower - FirebaseController.LevelFailedPoint);
        }
        else
        {
            AnalyticsManager.instance.SendWinEvent(level.levelId);
            GameManager.Instance.AddLevelToCompletedLevels(level.levelId);
            SetAiPower(AiPower + FirebaseController.LevelSucceededPoint);
        }

        if (!FirebaseController.BonusLevelOn)
        {
            // Rank gold is paid only while the bonus level flag is off.
            GameManager.Instance.GoldCount += GameManager.GetEarnedGoldCountForRank(rank, activePlayerCount);
        }

        // SeasonManager applies the same last-place rule to advance or fail the season.
        SeasonManager.Instance.ProcessGameFinish(level, rank);
    }

    public void BonusLevelCompleted(int survivors)
    {
        isGameStarted = false;
        // For example, 3 survivors pay three times BonusLevelGoldPerActor.
        GameManager.Instance.GoldCount += survivors * FirebaseController.BonusLevelGoldPerActor;
        // Saving the season here stops ShouldGoBonusLevel from offering the bonus level again this
        // season.
        PlayerPrefs.SetInt(PlayerPrefKeys.LastPlayedBonusLevelSeason, SeasonManager.CurrentSeason);
        onBonusLevelCompleted?.Invoke(survivors);
    }
}
