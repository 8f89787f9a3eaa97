/*
 * Runs the bonus-level crowd as a singleton that moves along spawn points gathered from every
 * stage. It keeps slot positions in its own local space and tracks each actor's state. While touch
 * is held, waiting actors move forward and their shared run blend rises. ActorCollision triggers
 * switch actors to moving or success, and each success actor walks to a free slot at the current
 * spawn point. When every actor that is neither dead nor dancing is in success or finished, the
 * finder advances and finished actors return to waiting. A death or a success after the last point
 * can end the level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataScripts;
using UnityEngine;

public class PositionFinder : MonoBehaviour
{
    public static PositionFinder instance;

    /// <summary>
    /// Slots are handed out in list order by GetEmptyPoint.
    /// </summary>
    [SerializeField] List<ActorPoint> points = new List<ActorPoint>();
    [SerializeField] private List<BonucActor> players = new List<BonucActor>();

    /// <summary>
    /// The blend step per frame is 0.04, so going from 0 to 1 takes 25 frames.
    /// </summary>
    private float runAnimSmoothness = 0.04f;

    public List<Transform> spawnPoints = new List<Transform>();
    [SerializeField] private GameObject bonusActors;

    /// <summary>
    /// This run blend is shared by all waiting actors; moving and finished actors use the value
    /// stored in their own animator.
    /// </summary>
    private float forward;
    public int currentSpawnIndex;
    public int cameraIndex;
    private bool isPressing;
    public bool levelComplated;
    public bool waitingFinish;

    void Awake()
    {
        // Only the first instance to wake claims the static handle.
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        GamePlayManager.Instance.onLevelInitialized += OnLevelStart;
    }

    private void OnLevelStart(Level level)
    {
        if (level.levelType != LevelType.BonusLevel)
        {
            return;
        }

        // Spawn points are rebuilt in stage order, so index 0 is the first stage's first finder
        // point.
        spawnPoints.Clear();
        foreach (StageScript stage in LevelManager.Instance.GetAllStages())
        {
            foreach (Transform spawnPoint in stage.GetPositionFinders())
            {
                spawnPoints.Add(spawnPoint);
            }
        }

        SetStartPositions();
    }

    /// <summary>
    /// Returns the counter that advances with each spawn point and once more when the level
    /// completes.
    /// </summary>
    public int GetCurrentStageIndex()
    {
        return cameraIndex;
    }

    public void SetStartPositions()
    {
        currentSpawnIndex = 0;
        cameraIndex = 0;
        levelComplated = false;

        transform.position = spawnPoints[currentSpawnIndex].position;
        foreach (var point in points)
        {
            point.state = ActorPoint.PointState.empty;
        }


        foreach (var actor in players)
        {
            actor.playerState = BonucActor.ActorState.waiting;
            actor.actor.SelectedCharacter.animController.ResetAnim();
        }

        // Puts actor i on the next free slot, so players needs at least as many entries as points.
        for (int i = 0; i < points.Count; i++)
        {
            ActorPoint point = GetEmptyPoint();
            Vector3 pointPosition = transform.TransformPoint(point.position);

            players[i].player.transform.position = pointPosition;
            players[i].player.transform.eulerAngles = Vector3.zero;
            point.state = ActorPoint.PointState.full;
        }

        // The finder moves straight to spawn point 1, so actors start around point 0 and their
        // first slots are laid out at point 1; this needs at least two spawn points.
        GoNextSpawnPosition();
    }

    private void GoNextSpawnPosition()
    {
        if (levelComplated)
        {
            return;
        }

        // All slots are freed for the new spawn point, and targets already stored keep their old
        // world positions.
        foreach (var point in points)
        {
            point.state = ActorPoint.PointState.empty;
        }

        cameraIndex++;
        currentSpawnIndex++;
        transform.position = spawnPoints[currentSpawnIndex].position;


        // Example: with 4 spawn points, reaching index 3 starts the end-of-level wait instead of
        // allowing another advance.
        if (currentSpawnIndex == spawnPoints.Count - 1)
        {
            StartCoroutine(WaitLevelComplate());
        }
    }

    IEnumerator WaitLevelComplate()
    {
        // Waits until no actor is still walking to a slot, then until the end of the frame, before
        // marking the level complete.
        yield return new WaitUntil(() => players.FindAll(p => p.playerState == BonucActor.ActorState.success).Count ==
                                         0);
        yield return new WaitForEndOfFrame();
        levelComplated = true;
    }

    public void OnTouchMoved()
    {
        isPressing = true;
        forward += runAnimSmoothness;
        forward = Mathf.Clamp01(forward);
        // The move per frame is blend × 2 × deltaTime along world forward, which is 2 units per
        // second at full blend.
        Vector3 delte = Vector3.forward * forward * 2 * Time.deltaTime;

        MovePlayers(delte);
        UpdateAllActorsForward();
    }

    public void OnTouchEnded()
    {
        isPressing = false;
    }


    private void Update()
    {
        // Without touch the shared blend falls to 0, but waiting actors stay in place because only
        // OnTouchMoved moves them.
        if (!isPressing)
        {
            forward -= runAnimSmoothness;
            forward = Mathf.Clamp01(forward);
            UpdateAllActorsForward();
        }

        // Actors reaching their slot become finished here, in the same frame and before
        // CheckComplate counts them.
        UpdateMovingPlayers();
        UpdateSuccesPlayers();
        UpdateFinishPlayers();
        CheckComplate();
    }

    private void MovePlayers(Vector3 deltePosition)
    {
        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.waiting)
            {
                player.player.transform.position += deltePosition;
            }
        }
    }

    private void UpdateAllActorsForward()
    {
        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.waiting)
            {
                player.actor.SelectedCharacter.animController.UpdateForward(forward);
            }
        }
    }

    private void UpdateMovingPlayers()
    {
        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.moving)
            {
                float _forward = player.actor.SelectedCharacter.animController.GetForward();
                _forward += runAnimSmoothness;
                _forward = Mathf.Clamp01(_forward);
                player.actor.SelectedCharacter.animController.UpdateForward(_forward);
                // Moving actors keep running without touch, using their own blend as it rises
                // toward 1.
                Vector3 delte = Vector3.forward * _forward * 2 * Time.deltaTime;
                player.player.transform.position += delte;
            }
        }
    }

    private void UpdateSuccesPlayers()
    {
        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.success)
            {
                player.actorCollision.MoveToTarget(player.targetPosition);

                // This matches MoveToTarget's stop distance, so movement ends and the state
                // changes together.
                if (Vector3.Distance(player.targetPosition, player.player.transform.position) < 0.15f)
                {
                    player.playerState = BonucActor.ActorState.finished;

                    // After completion an arriving actor dances with a random index from 0 to 13,
                    // because the int Random.Range excludes its upper bound.
                    if (levelComplated)
                    {
                        player.playerState = BonucActor.ActorState.dancing;
                        int rDance = UnityEngine.Random.Range(0, 14);
                        player.actor.SelectedCharacter.animController.StartDance(rDance);
                    }
                }
            }
        }
    }

    private void UpdateFinishPlayers()
    {
        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.finished)
            {
                // Finished actors ease down to idle while they wait for the stage to advance.
                float _forward = player.actor.SelectedCharacter.animController.GetForward();
                _forward -= runAnimSmoothness;
                _forward = Mathf.Clamp01(_forward);
                player.actor.SelectedCharacter.animController.UpdateForward(_forward);
            }
        }
    }

    private void CheckComplate()
    {
        int dieOrDans = 0;
        int sv = 0;
        int playersCount = players.Count;

        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.died ||
                player.playerState == BonucActor.ActorState.dancing)
            {
                dieOrDans++;
            }
        }

        foreach (var player in players)
        {
            if (player.playerState == BonucActor.ActorState.finished ||
                player.playerState == BonucActor.ActorState.success)
            {
                sv++;
            }
        }

        // Example: with 5 actors, 1 dead and 1 dancing, 3 are left; 2 finished plus 1 in success
        // makes 3, so the finder advances.
        if (playersCount - dieOrDans == sv && !levelComplated && !waitingFinish)
        {
            // The coroutine sets waitingFinish before the advance, which stops the check from
            // firing again in later frames.
            StartCoroutine(WaitAllPlayersToFinish());
            GoNextSpawnPosition();
        }
    }

    IEnumerator WaitAllPlayersToFinish()
    {
        waitingFinish = true;
        yield return new WaitUntil(() => players.FindAll(p => p.playerState == BonucActor.ActorState.success).Count ==
                                         0);
        foreach (var player in players)
        {
            // Only finished actors rejoin the crowd, so dead and dancing actors stay out.
            if (player.playerState == BonucActor.ActorState.finished)
            {
                player.playerState = BonucActor.ActorState.waiting;
            }
        }

        waitingFinish = false;
    }

    public void SetSuccesPlayer(GameObject player)
    {
        // The GameObject must be in players, because the state check below reads the result.
        BonucActor playerActor = players.Find(p => p.player == player);
        if (playerActor.playerState == BonucActor.ActorState.died)
        {
            return;
        }

        // A repeat trigger while in success keeps the first slot, but an actor in any other state,
        // finished included, takes a new slot.
        if (playerActor.playerState != BonucActor.ActorState.success)
        {
            playerActor.playerState = BonucActor.ActorState.success;
            SetSuccesActorTargetPosition(playerActor);
        }
    }

    public void SetMovingPlayer(GameObject player)
    {
        BonucActor playerActor = players.Find(p => p.player == player);
        if (playerActor.playerState == BonucActor.ActorState.died)
        {
            return;
        }

        if (playerActor.playerState != BonucActor.ActorState.moving)
        {
            playerActor.playerState = BonucActor.ActorState.moving;
        }
    }


    public void SetDiePlayer(AnimController control)
    {
        // The actor is matched by its animator controller rather than by GameObject.
        BonucActor playerActor = players.Find(p => p.actor.SelectedCharacter.animController == control);
        if (playerActor != null)
        {
            playerActor.playerState = BonucActor.ActorState.died;

            // If every actor is dead, the level ends with a result of 0.
            if (players.FindAll(p => p.playerState == BonucActor.ActorState.died).Count == players.Count)
            {
                Fail();
                return;
            }

            // Once the level is complete and no actor is waiting or moving, the result is
            // reported.
            if (players.FindAll(p => p.playerState == BonucActor.ActorState.waiting ||
                                     p.playerState == BonucActor.ActorState.moving).Count == 0 &&
                levelComplated)
            {
                BonusLevelComplated();
            }
        }
        else
        {
            Debug.LogWarning("Set Die Player is Null!!!");
        }
    }

    void Fail()
    {
        GamePlayManager.Instance.BonusLevelCompleted(0);
    }

    void BonusLevelComplated()
    {
        cameraIndex++;

        // The score counts success and dancing actors; for example, 3 dancing and 1 still walking
        // gives 4.
        int sv = players.FindAll(p => p.playerState == BonucActor.ActorState.success ||
                                      p.playerState == BonucActor.ActorState.dancing).Count;
        GamePlayManager.Instance.BonusLevelCompleted(sv);
    }

    private void SetSuccesActorTargetPosition(BonucActor actor)
    {
        ActorPoint point = GetEmptyPoint();

        // The target is the slot converted to world space at the finder's current spawn point.
        actor.targetPosition = transform.TransformPoint(point.position);
        point.state = ActorPoint.PointState.full;

        // A success after completion may be the last outstanding actor, and then it finishes the
        // level.
        if (levelComplated)
        {
            if (players.FindAll(p => p.playerState == BonucActor.ActorState.waiting ||
                                     p.playerState == BonucActor.ActorState.moving).Count == 0)
            {
                BonusLevelComplated();
            }
        }
    }

    private ActorPoint GetEmptyPoint()
    {
        // If every slot is full, this unlisted point at local zero is returned, so the actor
        // targets the finder's own position.
        ActorPoint point = new ActorPoint(Vector3.zero);

        bool hasEmptyPoint = false;
        foreach (var p in points)
        {
            if (p.state == ActorPoint.PointState.empty)
            {
                point = p;
                hasEmptyPoint = true;
                break;
            }
        }

        if (!hasEmptyPoint)
        {
            print("not empty pointt");
        }

        return point;
    }

    private void SetFinderPosition(Vector3 newPosition)
    {
        transform.position = newPosition;
    }

    /// <summary>
    /// Context-menu helper that records, in this transform's local space, each bonusActors child
    /// that has ActorCollision as a slot at its current position.
    /// </summary>
    [ContextMenu("Fill Points")]
    public void FillPoints()
    {
        points.Clear();

        foreach (Transform actor in bonusActors.transform)
        {
            if (actor.gameObject.GetComponent<ActorCollision>())
            {
                ActorPoint point = new ActorPoint(transform.InverseTransformPoint(actor.transform.position));
                points.Add(point);
            }
        }
    }

    /// <summary>
    /// Walks the same children in the same order as FillPoints, so slot i matches actor i in
    /// SetStartPositions.
    /// </summary>
    [ContextMenu("Fill Players")]
    public void FillPlayers()
    {
        players.Clear();

        foreach (Transform actor in bonusActors.transform)
        {
            if (actor.gameObject.GetComponent<ActorCollision>())
            {
                BonucActor bonusActor = new BonucActor(actor.gameObject);
                players.Add(bonusActor);
            }
        }
    }
    
}
