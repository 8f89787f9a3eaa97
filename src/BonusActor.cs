/*
 * Serializable records kept in PositionFinder's lists. BonucActor ties an actor GameObject to its
 * state, its two components and its slot target. ActorPoint is a slot position with an empty or
 * full flag.
 */
using System;
using UnityEngine;

[Serializable]
public class BonucActor
{
    public enum ActorState
    {
        waiting,
        moving,
        success,
        finished,
        died,
        dancing
    }

    public ActorState playerState;
    public GameObject player;
    public ActorCollision actorCollision;
    public ActorControllerBase actor;
    public Vector3 targetPosition;

    public BonucActor(GameObject player)
    {
        this.player = player;
        playerState = ActorState.waiting;
        // Components are looked up once here, so the GameObject must already carry ActorCollision
        // and ActorControllerBase.
        actorCollision = player.GetComponent<ActorCollision>();
        actor = player.GetComponent<ActorControllerBase>();
    }
}

[Serializable]
public class ActorPoint
{
    public enum PointState
    {
        empty,
        full
    }

    public Vector3 position;
    public PointState state;

    /// <summary>
    /// Holds a position in PositionFinder's local space, as FillPoints builds it with
    /// InverseTransformPoint.
    /// </summary>
    public ActorPoint(Vector3 point)
    {
        position = point;
        state = PointState.empty;
    }

    public ActorPoint(Vector3 point, PointState state)
    {
        position = point;
        this.state = state;
    }
}
