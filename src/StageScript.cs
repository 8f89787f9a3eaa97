/*
 * Each stage follows a Dreamteck SplineComputer, with an actor's CurrentDistanceInStage measured
 * in world units along it. Sections map distance ranges to a MoveType, and run is the default.
 * Controllers call MoveActor each frame: it advances the distance, asks the actor to Move, keeps
 * the distance and calls StageCompleted at the end. Hidden obstacles stay disabled from Awake
 * until MakeObstaclesVisible.
 */
using System;
using System.Collections.Generic;
using Dreamteck.Splines;
using UnityEngine;

/// <summary>
/// One piece of track: a spline the actors follow, split into sections that choose the animation.
/// </summary>
public class StageScript : MonoBehaviour
{
    public enum StageDirection
    {
        Straight,
        Left,
        Right
    }

    [Serializable]
    public class StageSection
    {
        public MoveType moveType;
        public float startDistance;
        public float endDistance;
    }

    /// <summary>
    /// One shared fallback instance returned for every distance not covered by a section.
    /// </summary>
    private static readonly StageSection RunSection = new StageSection { moveType = MoveType.run };

    public int stageId;
    public StageDirection stageDirection;
    public SplineComputer splineComputer;
    public bool actorMustWalkInMiddle;
    public bool finalStage;
    public List<StageSection> sections = new List<StageSection>();
    public List<Renderer> hiddenObstacles = new List<Renderer>();
    public List<Transform> positionFinders = new List<Transform>();

    /// <summary>
    /// Recomputed on every read; MoveActor reads it once per call.
    /// </summary>
    public float StageLength => splineComputer.CalculateLength();

    private void Awake()
    {
        foreach (var obstacle in hiddenObstacles)
        {
            obstacle.enabled = false;
        }
    }

    public StageSection GetAnimationDataForDistance(float distance)
    {
        // Start is inclusive and end exclusive, and the first matching section wins. For example,
        // with a swing section from 2 to 5, distance 5 is run.
        return sections.Find(section => distance >= section.startDistance && distance < section.endDistance) ??
               RunSection;
    }

    public Vector3 ReCalculateCurrentPosition(ActorControllerBase actor)
    {
        var sample = splineComputer.Project(actor.transform.position);
        // For example, a projection at 0.25 of a 20-unit spline sets the distance to 5.
        actor.CurrentDistanceInStage = (float)sample.percent * StageLength;
        return sample.position;
    }

    public ZiplineData GetZiplineData() => GetComponentInChildren<ZiplineData>();

    public PhysicsSimulation GetSimulationData() => GetComponentInChildren<PhysicsSimulation>();

    public List<Transform> GetPositionFinders() => positionFinders;

    public void MakeObstaclesVisible()
    {
        foreach (var obstacle in hiddenObstacles)
        {
            obstacle.enabled = true;
        }
    }

    /// <summary>
    /// Zipline, ramp and swing get no move distance: their animations move the body and then call
    /// ReCalculateCurrentPosition. The distance is kept only when the actor really moved, since
    /// AnimController skips moves while it switches animations.
    /// </summary>
    public void MoveActor(ActorControllerBase actor, float distance)
    {
        var moveType = GetAnimationDataForDistance(actor.CurrentDistanceInStage).moveType;
        var stageLength = StageLength;
        // Clamped to the end; for example, at 19.5 moving 1 on a 20-unit stage gives 20.
        var newDistance = Mathf.Min(actor.CurrentDistanceInStage + distance, stageLength);
        var sample = splineComputer.Evaluate(newDistance / stageLength);
        var animationMovesBody = moveType == MoveType.zipline || moveType == MoveType.ramp ||
                                 moveType == MoveType.swing;
        var lastPosition = actor.transform.position;

        actor.Move(new MovementData
        {
            MoveType = moveType,
            MoveDistance = animationMovesBody ? Vector3.zero : sample.position - lastPosition,
            MoveDirection = sample.direction
        });

        // Compared after Move, so the distance advances only if the body moved.
        if (actor.transform.position != lastPosition)
        {
            actor.CurrentDistanceInStage = newDistance;
        }

        if (actor.CurrentDistanceInStage >= stageLength)
        {
            actor.StageCompleted();
        }
    }
}
