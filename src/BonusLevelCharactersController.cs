/*
 * Connects input and level setup to the bonus level. A touch move is passed to PositionFinder only
 * in a started bonus level, and it also hides the hold-to-run hint. A touch end is passed on
 * whenever the game is started. When a bonus level initializes, each actor is set to Character_0
 * and made visible and active. The shared actor material's fill texture is set through
 * SetCharacterTexture.
 */
using System.Collections.Generic;
using GameUI;
using ToolScripts;
using UnityEngine;
using DataScripts;
using ToolScripts.Util;

public class BonusLevelCharactersController : MonoBehaviour
{
    public List<ActorControllerBase> allActors;

    private List<ActorControllerBase> _actorsCompletedCurrentStage;
    private List<ActorControllerBase> _currentActors;

    /// <summary>
    /// Looks the stage up by PositionFinder's camera index, so the result follows that counter as
    /// the finder advances.
    /// </summary>
    public StageScript CurrentStage => LevelManager.Instance.GetStage(PositionFinder.instance.GetCurrentStageIndex());

    private readonly List<Vector3> _defaultPositions = new ();
    private bool isPressing;

    public Material bonusActorMaterial;

    void Awake()
    {
        // Copies the inspector list, so changes to this working list leave allActors untouched.
        _currentActors = new List<ActorControllerBase>(allActors);
        _actorsCompletedCurrentStage = new List<ActorControllerBase>();
    }

    void Start()
    {
        TouchManager.Instance.onTouchMoved += OnTouchMoved;
        TouchManager.Instance.onTouchEnded += OnTouchEnded;
        GamePlayManager.Instance.onLevelInitialized += (level) =>
        {
            // The handler is registered for every level but only acts on bonus levels.
            if (level.levelType != LevelType.BonusLevel)
            {
                return;
            }
            foreach (var actor in allActors)
            {
                actor.SetCharacterType(CharacterType.Character_0);
                actor.SetVisible(true);
                actor.SetActive(true);
            }
        };
    }

    public void SetCharacterTexture(Texture texture)
    {
        bonusActorMaterial.SetTexture("_FillTexture", texture);
    }

    void OnTouchMoved(TouchInput touch)
    {
        if (LevelManager.Instance.CurrentLevel.levelType != LevelType.BonusLevel ||
            !GamePlayManager.Instance.isGameStarted)
        {
            return;
        }

        isPressing = true;
        UiManager.Instance.gamePlayUi.holdToRunText.gameObject.SetActive(false);
        PositionFinder.instance.OnTouchMoved();
    }

    /// <summary>
    /// The level type is not checked here, so PositionFinder also receives touch ends outside bonus
    /// levels once the game starts.
    /// </summary>
    void OnTouchEnded(TouchInput touch)
    {
        if (!GamePlayManager.Instance.isGameStarted)
        {
            return;
        }

        PositionFinder.instance.OnTouchEnded();
    }

    void Update()
    {
        if (!GamePlayManager.Instance.isGameStarted)
        {
            return;
        }
    }
}
