/*
 * Moves one racer (the player or an AI) along a level built from spline stages, tracking its stage
 * index and its distance within that stage. Hitting an obstacle turns the character into a ragdoll
 * and fails the stage, and a respawn at the stage start follows after a delay unless the level is
 * a bonus level. Finishing a stage either moves the actor to the next one or, on the final stage,
 * picks a win or lose animation by checking the other actors. IsActive makes Fail take effect
 * once, until Respawn sets it again. Skin, character type and visibility are stored in playerData
 * and _visible, then applied to SelectedCharacter.
 */
using System;
using System.Collections.Generic;
using Anims;
using Dreamteck.Splines;
using Facebook.Unity;
using GameUI;
using ToolScripts.Extentions;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerData
{
    public string name;
    public Texture skinTexture;
    public int    characterTypeId;
    public int    finishAnimationId;
    public Color  skinColor;
}

public class ActorControllerBase : MonoBehaviour
{
    [Range(1, 10)]
    public float actorSpeed = 2f;
    public PlayerData playerData;
    public List<CharacterBase> characters;

    public CharacterBase SelectedCharacter { get; private set; }
    public bool          IsLevelCompleted  { get; set; }
    
    public float CurrentDistanceInStage { get; set; }
    protected int CurrentStageIndex     { get; private set; }
    public StageScript CurrentStage => LevelManager.Instance.GetStage(CurrentStageIndex);
    [NonSerialized]
    public bool IsPlayer;
    public bool IsActive { get; protected set; }
    private bool _visible;
    
    public Action onActorCompletedLevel;
    public Action<StageScript> onStageCompleted;
    public Action<StageScript> onStageFailed;
    private Animator _anim;

    [NonSerialized]
    public ToolScripts.ColliderBridge.ColliderListener ColliderListener;

    protected virtual void Awake()
    {
                

        ColliderListener = gameObject.AddComponent<ToolScripts.ColliderBridge.ColliderListener>();
        _anim = GetComponent<Animator>();

        // Makes the first character the default so SelectedCharacter is set before
        // SetCharacterType runs; an empty list throws here.
        SelectedCharacter = characters[0];
    }

    protected virtual void Start()
    {
        ColliderListener.onCollisionEnter += other =>
        {
            if (other.transform.CompareTag("Obstacle") && GamePlayManager.Instance.isGameStarted)
            {
                // The inner Rigidbody is made kinematic before Fail passes the force to the
                // ragdoll.
                SelectedCharacter.InnerGameObject.GetComponent<Rigidbody>().isKinematic = true;
                
                // The push direction is flattened to the ground plane and points from the contact
                // point toward the actor.
                var dir = (transform.position - other.GetContact(0).point);
                dir.y = 0;
                dir = dir.normalized;
                
                // If the ProjectedVector term is zero, the force is (0, 0.1, 0)*100 = (0, 10, 0);
                // ClampMagnitude then caps any result at a length of 15.
                var ragdollForce = (other.relativeVelocity.ProjectedVector(dir) + Vector3.up*0.1f)*100;
                ragdollForce = Vector3.ClampMagnitude(ragdollForce, 15f);
                
                Fail(ragdollForce);
            }
        };
        ColliderListener.onTriggerEnter += other =>
        {
            if (other.CompareTag("FallingRoad"))
            {
                other.GetComponent<FallingRoadScript>().StartFalling(this);
            }
        };
        
        onStageCompleted += stage =>
        {
            // For a non-final stage, the index has already moved on before this handler runs, so
            // CurrentStage is the next stage. Each tick lerps from the current x by
            // currentTime/0.2, so x eases toward the middle (-0.08) or PositionOffset rather than
            // moving linearly.
            BasicCoroutineHandler.Instance.UpdateForSeconds(0.2f, currentTime =>
            {
                var localPosition = SelectedCharacter.InnerGameObject.transform.localPosition;
                localPosition.x = Mathf.Lerp(localPosition.x, CurrentStage.actorMustWalkInMiddle ? -0.08f : SelectedCharacter.PositionOffset, currentTime/0.2f);
                SelectedCharacter.InnerGameObject.transform.localPosition = localPosition;
            }, () =>
            {
                // AI actors are drawn half transparent on stages where actors walk in the middle.
                if (this is AI.AIController aiController)
                    aiController.SetOpacity(CurrentStage.actorMustWalkInMiddle? 0.5f : 1f);
            });
        };

    }

    public void SetActive(bool isActive)
    {
        IsActive = isActive;
    }

    public void Fail(Vector3 ragdollForce)
    {
        // Repeated hits before a respawn are ignored because IsActive is already false.
        if (!IsActive)
            return;

        // A zero vector skips the ragdoll but still fails the actor.
        if (ragdollForce.magnitude > 0)
        {
            AddRagdollForce(ragdollForce);
        }

        IsActive = false;
        
        if (IsPlayer)
        {
            // Only the player's failure reveals the stage's obstacles.
            CurrentStage.MakeObstaclesVisible();
        }

        onStageFailed?.Invoke(CurrentStage);
        if (LevelManager.Instance.CurrentLevel.levelType != LevelType.BonusLevel)
        {
            BasicCoroutineHandler.Instance.WaitForSeconds(GamePlayManager.Instance.actorRespawnTime, Respawn);
        }
    }

    protected void JumpToSwing() => SelectedCharacter.GetComponent<SwingAnim>().Jump();

    public void SetCharacterType(int charId)
    {
        playerData.characterTypeId = charId;

        foreach (var character in characters)
        {
            // Deactivates every non-matching character. If no id matches, all characters are
            // hidden and SelectedCharacter keeps its old value; if several match, the last one is
            // selected.
            character.gameObject.SetActive(character.characterId == charId);
            if (character.characterId == charId)
            {
                SelectedCharacter = character;
            }
        }

        // Reapplies the stored visibility to the newly selected character's renderer.
        SetVisible(_visible);
    }

    public void SetCharacterTexture(Texture texture)
    {
        playerData.skinTexture = texture;
        playerData.skinColor = StoreManager.Instance.GetItemDataFromTexture(texture).shirtColor;
        // Writing to sharedMaterial changes the material itself, so every renderer that shares it
        // shows the new texture.
        SelectedCharacter.meshRenderer.sharedMaterial.mainTexture = texture;
    }

    public void SetAnimation(int animId)
    {
        playerData.finishAnimationId = animId;
    }


    private void PlayFinishAnimation()
    {
        SelectedCharacter.animController.StartDance(playerData.finishAnimationId);
    }

    private void PlayLoseAnimation()
    {
        SelectedCharacter.animController.StartLoseDance();
    }
  

    public void SetCurrentStage(int stageIndex)
    {
        
        CurrentStageIndex = stageIndex;
        // The distance resets at once, but the transform only moves at the end of the frame, so
        // code running later in this frame still sees the old position.
        CurrentDistanceInStage = 0;
        
        BasicCoroutineHandler.Instance.WaitForEndOfFrame(() =>
        {
            transform.position = CurrentStage.transform.position;
            transform.forward  = CurrentStage.splineComputer.Evaluate(0).direction;
        });
    }

    /// <summary>
    /// Adds the lengths of all earlier stages to the distance in the current one: with stages of 10
    /// and 15 and index 2 at distance 3, the result is 28.
    /// </summary>
    public float CompletedPathLength
    {
        get
        {
            float length = 0;
            for (int i = 0; i < CurrentStageIndex; i++)
            {
                length += LevelManager.Instance.GetStage(i).StageLength;
            }

            return length + CurrentDistanceInStage;
        }
    }
    
    public float GetCompletedPathRatio()
    {
        // A TotalLevelLength of zero gives an infinite or NaN ratio.
        return CompletedPathLength / LevelManager.Instance.TotalLevelLength;
    }

    protected virtual void Respawn()
    {
        if (LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel)
        {
            return;
        }
        
        // When StartStageFrom is -1 the actor restarts its current stage; otherwise it jumps to
        // that stage.
        if (GamePlayManager.StartStageFrom != -1)
        {
            SetCurrentStage(GamePlayManager.StartStageFrom);
        }
        
        SelectedCharacter.animController.ReSpawnPlayer(CurrentStage.GetAnimationDataForDistance(0).moveType);

        CurrentDistanceInStage = 0;
        IsActive = true;
        // The position is set directly here, so the start point is used at once even though
        // SetCurrentStage also queues the same move for the end of the frame.
        transform.position = CurrentStage.transform.position;
        transform.forward  = CurrentStage.splineComputer.Evaluate(0).direction;
        var localPosition = SelectedCharacter.InnerGameObject.transform.localPosition;
        localPosition.x = CurrentStage.actorMustWalkInMiddle ? -0.08f :
            SelectedCharacter.PositionOffset;
        SelectedCharacter.InnerGameObject.transform.localPosition = localPosition;

        if(this is AI.AIController aiController)
            aiController.SetOpacity(CurrentStage.actorMustWalkInMiddle? 0.5f : 1f);
    }

    public void Move(MovementData movementData)
    {
        SelectedCharacter.animController.Move(movementData, this);
        // The movement step always reaches the animation controller first, and is then stopped
        // once the level is done.
        if (IsLevelCompleted)
        {
            StopActor();
        }
    }
    
    public void StopActor()
    {
        SelectedCharacter.animController.Stop();
    }


    public Animator GetAnim() => _anim;

    public void ResetActor()
    {
        foreach (var character in characters)
        {
            character.meshRenderer.enabled = false;
        }
        // Clearing _visible keeps the characters hidden through a later SetCharacterType, until
        // SetVisible(true) is called.
        _visible = false;
        SelectedCharacter.animController.ResetAnim();
        Respawn();
    }

    public void StageCompleted()
    {
        // Captured before SetCurrentStage changes the index, so handlers receive the stage that
        // was just finished.
        var completedStage = CurrentStage;
        
        if (CurrentStage.finalStage)
        {
            IsLevelCompleted = true;
            
            var finishedPlayers = GamePlayManager.Instance.GetFinishedPlayers();
            var activeActors = GamePlayManager.Instance.GetActiveActors();
            // With 4 active actors and 2 finished, 2 < 3, so this is true and the finish dance
            // plays. With 3 finished and all of them flagged IsLevelCompleted, it is false and the
            // lose dance plays.
            bool anyAIFinished = (finishedPlayers.Count < activeActors.Count -1) ||
                                 ( finishedPlayers.FindIndex(actor =>
                !actor.IsLevelCompleted) != -1);
            
            if (LevelManager.Instance.CurrentLevel.levelType == LevelType.BonusLevel || anyAIFinished)
            {
                PlayFinishAnimation();
                if (this is PlayerController)
                    completedStage.GetComponent<LevelEndParticleScript>().PlayParticle();
            }
            else
            {
                PlayLoseAnimation();
            }
            
            onStageCompleted?.Invoke(completedStage);
            onActorCompletedLevel?.Invoke();
            // Only the player's finish ends the level in GamePlayManager; AI finishes just raise
            // the events.
            if (this is PlayerController)
                GamePlayManager.Instance.LevelCompleted();
        }
        else
        {
            SetCurrentStage(CurrentStageIndex+1);
            onStageCompleted?.Invoke(completedStage);
        }
    }

    public void SetVisible(bool value) {
        // Stored so SetCharacterType can reapply it to whichever character becomes selected.
        _visible = value;
            SelectedCharacter.meshRenderer.enabled = value;
    }

    private void AddRagdollForce(Vector3 force)
    {
        SelectedCharacter.animController.AddRagdollForce(force);
    }

}
