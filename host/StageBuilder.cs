/*
 * Builds stage templates under the given holder. Stage creates the GameObject, a SplineComputer
 * through the given points, a StageScript with id and direction, and a finish particle. Section
 * adds a move-type span measured by distance along the path, while Box and Animate add tagged
 * colliders and AnimationScripts. Fourteen stages are made by hand, the ramp included, and ten
 * copies then take further ids; the bonus stage stays out of the list. The static import of
 * SceneBuilder supplies Node, Box and Set.
 */
using System.Collections.Generic;
using System.Linq;
using Dreamteck.Splines;
using ToolScripts;
using UnityEngine;
using static SceneBuilder;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the stage prefabs a scene would hold: one for each section type and obstacle, copies under
/// the other ids of the built-in level table, and the bonus stage. Each starts at its local origin
/// facing forward.
/// </summary>
public static class StageBuilder
{
    public static List<StageScript> BuildStages(Transform holder)
    {
        var stages = new List<StageScript>();

        // Stage 2 is 12 straight units with one physics-animated obstacle sweeping x from -1.2 to
        // 1.2 at z 6.
        var run = Stage(holder, 2, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 12));
        var mover = Box("MovingObstacle", run.transform, V(0, 0.9f, 6), V(0.4f, 1.8f, 0.4f), "Obstacle");
        Animate(mover, LoopType.PingPong, 0.6f, true, new AnimationData
        {
            transform = mover.transform, animationType = AnimationType.Move, startValue = V(-1.2f, 0.9f, 6), destValue = V(1.2f, 0.9f, 6)
        });

        // Stage 5 turns left to end at (-5, 0, 10). The gate arm is offset 0.9 from the gate's
        // pivot, so rotating the gate sweeps the arm around that pivot.
        var left = Stage(holder, 5, StageScript.StageDirection.Left, stages, V(0, 0, 0), V(0, 0, 5), V(-5, 0, 10));
        var gate = Node("Gate", left.transform);
        gate.transform.localPosition = V(-1, 0, 3);
        Box("GateArm", gate.transform, V(0.9f, 0.5f, 0), V(1.8f, 0.3f, 0.2f), "Obstacle");
        Animate(gate, LoopType.Loop, 0.5f, false, new AnimationData
        {
            transform = gate.transform, animationType = AnimationType.Rotate, destValue = V(0, 90, 0), incremental = true
        });

        var right = Stage(holder, 6, StageScript.StageDirection.Right, stages, V(0, 0, 0), V(0, 0, 5), V(5, 0, 10));
        // A collider centred at y 0.5 with height 1 spans 0 to 1 above the block's pivot at y -1.
        // Scaling y from 0.5 to 2.5 therefore moves the top from -0.5, under the floor, to 1.5.
        var block = Box("RisingBlock", right.transform, V(0, -1, 3), V(2.4f, 1, 0.4f), "Obstacle");
        block.GetComponent<BoxCollider>().center = V(0, 0.5f, 0);
        Animate(block, LoopType.PingPong, 0.5f, false, new AnimationData
        {
            transform = block.transform, animationType = AnimationType.Scale, startValue = V(1, 0.5f, 1), destValue = V(1, 2.5f, 1)
        });

        // Each climbing stage puts its span where the path bends: flat to z 4 and then a 3-unit
        // rise gives climbUp 4 to 7; flat from z 3 to z 9 gives climbForward 3 to 9; and a 4-unit
        // rise after z 4 gives ladder 4 to 8.
        Section(Stage(holder, 9, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 4), V(0, 3, 4), V(0, 3, 8)),
            MoveType.climbUp, 4, 7);
        Section(Stage(holder, 10, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 3), V(0, 0, 9), V(0, 0, 12)),
            MoveType.climbForward, 3, 9);
        Section(Stage(holder, 11, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 4), V(0, 4, 4), V(0, 4, 8)),
            MoveType.ladder, 4, 8);

        var rope = Stage(holder, 13, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 4), V(0, 0, 10), V(0, 0, 13));
        Section(rope, MoveType.rope, 4, 10);
        var ropeSpawn = Node("Rope", rope.transform).AddComponent<RopeSpawn>();
        // The rope part template is placed under the holder, not the stage. RopeSpawn's fields are
        // set by name, with the start 5 above the end at z 7, the middle of the rope span.
        var ropePrefab = Node("RopePart", holder, typeof(Rigidbody), typeof(CharacterJoint));
        ropePrefab.transform.localScale = V(0.1f, 0.5f, 0.1f);
        Set(ropeSpawn, "ropePrefab", ropePrefab.GetComponent<Rigidbody>());
        Set(ropeSpawn, "startPosition", Point("RopeStart", rope.transform, V(0, 5, 7)));
        Set(ropeSpawn, "ropeFinishPosition", Point("RopeEnd", rope.transform, V(0, 0, 7)));

        var zipline = Stage(holder, 14, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 3), V(0, -2, 13), V(0, -2, 16));
        Section(zipline, MoveType.zipline, 3, 13);
        var ziplineData = Node("Zipline", zipline.transform).AddComponent<ZiplineData>();
        // The zipline runs from 2 above the span's start at z 3 down to z 13, where the span ends.
        Set(ziplineData, "startPosition", Point("ZiplineStart", zipline.transform, V(0, 2, 3)));
        Set(ziplineData, "finishPosition", Point("ZiplineEnd", zipline.transform, V(0, 0, 13)));

        stages.Add(BuildRampStage(holder));

        var swing = Stage(holder, 16, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 3), V(0, 0, 9), V(0, 0, 12));
        Section(swing, MoveType.swing, 3, 8.5f);
        // The ground covers z 0 to 3 and z 9 to 12, leaving a gap that the swing span crosses.
        Box("GroundBefore", swing.transform, V(0, -0.25f, 1.5f), V(3, 0.5f, 3), "Ground");
        Box("GroundAfter", swing.transform, V(0, -0.25f, 10.5f), V(3, 0.5f, 3), "Ground");
        var pivot = Node("SwingPivot", swing.transform);
        // The rod hangs 2.5 below a pivot at height 4.5, putting it at height 2 over the gap at z
        // 6. The pivot rocks between 40 and -40 degrees about x.
        pivot.transform.localPosition = V(0, 4.5f, 6);
        var rod = Node("SwingRod", pivot.transform, typeof(CapsuleCollider));
        rod.tag = "Swing";
        rod.transform.localPosition = V(0, -2.5f, 0);
        rod.GetComponent<CapsuleCollider>().radius = 0.3f;
        Animate(pivot, LoopType.PingPong, 0.5f, false, new AnimationData
        {
            transform = pivot.transform, animationType = AnimationType.Rotate, startValue = V(40, 0, 0), destValue = V(-40, 0, 0)
        });

        var beam = Stage(holder, 17, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 10));
        beam.actorMustWalkInMiddle = true;
        Section(beam, MoveType.unbalancedRun, 0.5f, 9.5f);

        var fallingRoad = Stage(holder, 18, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 10));
        var road = Box("FallingRoad", fallingRoad.transform, V(0, 0, 0), V(2.4f, 1, 1), "FallingRoad", true);
        // The trigger's centre is shifted to z 2. Its edge and start points and the four pieces at
        // z 3, 5, 7 and 9 are children of the road, created before FallingRoadScript is added.
        road.GetComponent<BoxCollider>().center = V(0, 0.5f, 2);
        Point("EdgeLeft", road.transform, V(-1.5f, 0, 5));
        Point("EdgeRight", road.transform, V(1.5f, 0, 5));
        Point("RoadStart", road.transform, V(0, 0, 1));
        for (int i = 0; i < 4; i++)
            Node("RoadPiece" + i, road.transform, typeof(MeshRenderer)).transform.localPosition = V(0, 0, 3 + 2 * i);
        road.AddComponent<FallingRoadScript>();

        var cannonStage = Stage(holder, 19, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 12));
        Box("CannonGround", cannonStage.transform, V(0, -0.25f, 6), V(3, 0.5f, 12), "Ground");
        var cannon = Node("Cannon", cannonStage.transform, typeof(CannonScript)).GetComponent<CannonScript>();
        cannon.transform.localPosition = V(1.4f, 0, 6);
        // The cannon and ball sit at x 1.4, turned -90 degrees about y. On each loop the barrel
        // recoil moves 0.3 in z, taken as a delta.
        cannon.transform.localEulerAngles = V(0, -90, 0);
        var barrel = Node("Barrel", cannon.transform);
        cannon.cannonAnimation = Animate(barrel, LoopType.Loop, 0.5f, false, new AnimationData
        {
            transform = barrel.transform, animationType = AnimationType.Move, destValue = V(0, 0, 0.3f), useDestValueAsDelta = true
        });
        var ball = Node("CannonBall", cannonStage.transform, typeof(SphereCollider), typeof(Rigidbody), typeof(CannonReflect), typeof(MeshRenderer));
        ball.tag = "Obstacle";
        ball.transform.localPosition = V(1.4f, 0.6f, 6);
        ball.transform.localEulerAngles = V(0, -90, 0);
        ball.GetComponent<SphereCollider>().radius = 0.25f;
        ball.GetComponent<Rigidbody>().mass = 1000;
        cannon.balls = new List<GameObject> { ball };
        cannon.crackSprites = new List<SpriteRenderer> { Node("Crack", cannonStage.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() };

        var hidden = Stage(holder, 21, StageScript.StageDirection.Straight, stages, V(0, 0, 0), V(0, 0, 12));
        // Four obstacles at z 4, 6, 8 and 10 sweep x from -2 to 2; their renderers make up
        // hiddenObstacles.
        hidden.hiddenObstacles = new[] { 4f, 6f, 8f, 10f }.Select((z, i) =>
        {
            var obstacle = Box("HiddenObstacle" + i, hidden.transform, V(-2, 0.5f, z), V(0.3f, 1, 0.3f), "Obstacle");
            Animate(obstacle, LoopType.PingPong, 0.3f, true, new AnimationData
            {
                transform = obstacle.transform, animationType = AnimationType.Move, startValue = V(-2, 0.5f, z), destValue = V(2, 0.5f, z)
            });
            return obstacle.GetComponent<Renderer>();
        }).ToList();

        // The pairs are (new id, source id). Single throws if a source id is missing or appears
        // twice, so every source must be built above. Copies land at the origin under the holder,
        // and the ramp stage 15 is not copied.
        foreach (var (id, sourceId) in new[] { (22, 2), (23, 5), (24, 6), (25, 17), (26, 18), (29, 19), (30, 21), (31, 13), (32, 14), (33, 9) })
        {
            var copy = Object.Instantiate(stages.Single(stage => stage.stageId == sourceId), Vector3.zero, Quaternion.identity, holder);
            copy.stageId = id;
            stages.Add(copy);
        }

        return stages;
    }

    public static StageScript BuildBonusStage(Transform holder)
    {
        // The bonus stage has id 1 and a null list, so it is not among the regular stages.
        var stage = Stage(holder, 1, StageScript.StageDirection.Straight, null, V(0, 0, 0), V(0, 0, 30));
        stage.positionFinders = new[] { 2f, 14f, 26f }.Select((z, i) => Point("SpawnPoint" + i, stage.transform, V(0, 0, z))).ToList();
        foreach (var z in new[] { 12f, 24f })
        {
            // For each z (12 and 24) this adds a MovePoint trigger 2 before z, a BonusSuccess
            // trigger at z, and an obstacle 5 before z sweeping x from -1.4 to -0.2. At z 12 these
            // sit at 10, 12 and 7.
            Box("MovePoint" + z, stage.transform, V(0, 0.5f, z - 2), V(4, 1, 0.2f), "MovePoint", true);
            Box("BonusSuccess" + z, stage.transform, V(0, 0.5f, z), V(4, 1, 0.2f), "BonusSuccess", true);
            var obstacle = Box("BonusObstacle" + z, stage.transform, V(0, 0.9f, z - 5), V(0.4f, 1.8f, 0.4f), "Obstacle");
            Animate(obstacle, LoopType.PingPong, 0.5f, true, new AnimationData
            {
                transform = obstacle.transform, animationType = AnimationType.Move, startValue = V(-1.4f, 0.9f, z - 5), destValue = V(-0.2f, 0.9f, z - 5)
            });
        }

        return stage;
    }

    private static StageScript BuildRampStage(Transform holder)
    {
        // The recorder is a new top-level object, active from the start, that holds the ramp
        // geometry and the test body the simulation runs on. It is moved into the stage only
        // afterwards.
        var recorder = new GameObject("RampRecorder");
        var simulation = recorder.AddComponent<PhysicsSimulation>();
        simulation.rampData = ScriptableObject.CreateInstance<RampData>();
        simulation.playerLayer = ~0;
        simulation.moveSpeed = 5;
        simulation.gravity = 3.5f;
        for (int i = 0; i < 7; i++)
            Box("Ramp" + i, recorder.transform, V(0, -0.05f - 3f * i / 7, 3.5f + i), V(3, 0.1f, 1), "Ramp");
        Box("RampGround", recorder.transform, V(0, -3.25f, 12), V(3, 0.5f, 6), "Ground");
        var testPlayer = Node("TestPlayer", recorder.transform, typeof(SphereCollider), typeof(Rigidbody));
        testPlayer.transform.localPosition = V(0, 0.1f, 3);
        testPlayer.GetComponent<Rigidbody>().useGravity = false;
        simulation.testPlayer = testPlayer.GetComponent<Rigidbody>();
        simulation.SliderSimulation();
        simulation.ResetPlayer();

        var stage = Stage(holder, 15, StageScript.StageDirection.Straight, null, V(0, 0, 0), V(0, 0, 3), V(0, -3, 10), V(0, -3, 13));
        Section(stage, MoveType.ramp, 3, 10);
        recorder.transform.SetParent(stage.transform, false);
        return stage;
    }

    private static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// A null list leaves registration to the caller, as the bonus and ramp stages do.
    /// </summary>
    private static StageScript Stage(Transform holder, int id, StageScript.StageDirection direction, List<StageScript> stages, params Vector3[] points)
    {
        var go = Node("Stage" + id, holder);
        var spline = go.AddComponent<SplineComputer>();
        spline.points = points.ToList();
        var stage = go.AddComponent<StageScript>();
        stage.stageId = id;
        stage.stageDirection = direction;
        stage.splineComputer = spline;
        go.AddComponent<LevelEndParticleScript>().particle = Node("FinishParticles", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        stages?.Add(stage);
        return stage;
    }

    /// <summary>
    /// Appends to the stage's section list and returns the stage, so a call can wrap Stage
    /// directly.
    /// </summary>
    private static StageScript Section(StageScript stage, MoveType moveType, float start, float end)
    {
        stage.sections.Add(new StageScript.StageSection { moveType = moveType, startDistance = start, endDistance = end });
        return stage;
    }

    private static Transform Point(string name, Transform parent, Vector3 position)
    {
        var point = Node(name, parent).transform;
        point.localPosition = position;
        return point;
    }

    /// <summary>
    /// Each call adds another AnimationScript with an ease-in-out curve from 0 to 1 and a single
    /// animation; physics sets animatePhysics.
    /// </summary>
    private static AnimationScript Animate(GameObject target, LoopType loopType, float speed, bool physics, AnimationData data)
    {
        var script = target.AddComponent<AnimationScript>();
        script.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        script.loopType = loopType;
        script.speedFactor = speed;
        script.animatePhysics = physics;
        script.animations = new List<AnimationData> { data };
        return script;
    }
}
