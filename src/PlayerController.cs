/*
 * Drives the player's racer from TouchManager events, which it subscribes to in Start. CanRace
 * gates every handler. A touch begin inside a swing section jumps to the swing, each move event
 * advances the player, and a touch end stops the player.
 */
using GameUI;
using ToolScripts.Util;
using UnityEngine;

/// <summary>
/// The player's actor: runs along its stage while the touch is held and stops on release.
/// </summary>
public class PlayerController : ActorControllerBase
{
    public static PlayerController Instance;

    /// <summary>
    /// Uses the same gate as the AI update: a started normal level, an active actor, and a level
    /// not yet completed.
    /// </summary>
    private bool CanRace => GamePlayManager.Instance.isGameStarted &&
                            LevelManager.Instance.CurrentLevel.levelType == LevelType.NormalLevel &&
                            IsActive && !IsLevelCompleted;

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        IsPlayer = true;
    }

    protected override void Start()
    {
        base.Start();
        TouchManager.Instance.onTouchBegan += OnTouchBegan;
        TouchManager.Instance.onTouchMoved += OnTouchMoved;
        TouchManager.Instance.onTouchEnded += OnTouchEnded;
    }

    private void OnTouchBegan(TouchInput touch)
    {
        if (CanRace && CurrentStage.GetAnimationDataForDistance(CurrentDistanceInStage).moveType == MoveType.swing)
        {
            JumpToSwing();
        }
    }

    private void OnTouchMoved(TouchInput touch)
    {
        if (!CanRace)
        {
            return;
        }

        UiManager.Instance.gamePlayUi.holdToRunText.gameObject.SetActive(false);
        // The player advances only on frames that report a touch move, by speed times frame time.
        CurrentStage.MoveActor(this, actorSpeed * GamePlayManager.GlobalSpeedMultiplier * Time.deltaTime);
    }

    private void OnTouchEnded(TouchInput touch)
    {
        if (CanRace)
        {
            StopActor();
        }
    }
}
