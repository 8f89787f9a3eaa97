/*
 * Tests the tool scripts on hand-built GameObjects and in the loaded game: AnimationScript timing,
 * loops, callbacks and swing position, Shake, the ColliderListener bridge, PoolManager, the list,
 * float and vector extensions, FakeNicknames, the ramp PhysicsSimulation, the RopeSpawn menu
 * command and GameManager's update events. Most tests call Start to get a host, whose Step
 * advances frames and fixed steps and so drives every script under test. Animate builds an
 * animated object from AnimationData entries. Private fields with no accessor are read through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataScripts;
using ToolScripts;
using ToolScripts.ColliderBridge;
using ToolScripts.Extentions;
using UnityEngine;
using Xunit;
using static Driver;
using Object = UnityEngine.Object;

/// <summary>The tool scripts and editor tools: animations, shake, collider bridge, pool, extensions, names.</summary>
public class ToolRulesTests
{
    /// <summary>
    /// Creates a GameObject and gives every entry without a transform this object's transform.
    /// Entries with their own transform keep it. A linear 0-to-1 curve makes progress equal to
    /// normalized time. Nothing moves until the host steps.
    /// </summary>
    private static AnimationScript Animate(LoopType loopType, params AnimationData[] animations)
    {
        var go = new GameObject("Animated");
        foreach (var data in animations)
            data.transform ??= go.transform;
        var script = go.AddComponent<AnimationScript>();
        script.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        script.loopType = loopType;
        script.animations = animations.ToList();
        return script;
    }

    [Fact]
    public void AOnceAnimationWaitsItsDelayRunsAndStaysAtTheEnd()
    {
        var host = Start();
        var calls = new List<string>();
        var script = Animate(LoopType.Once, new AnimationData
        {
            destValue = new Vector3(2, 0, 0), delayOnStart = 0.5f,
            onAnimationStarted = () => calls.Add("started"), onAnimationFinished = () => calls.Add("finished")
        });
        // At 0.4 seconds the 0.5-second start delay has not run out, so nothing has moved and no
        // callback has fired.
        host.Step(0.4f);
        Assert.Equal(Vector3.zero, script.transform.localPosition);
        Assert.Empty(calls);
        // Half a second into the run, x is near 1, halfway to 2, as a one-second linear run would
        // give.
        host.Step(0.6f);
        Assert.InRange(script.transform.localPosition.x, 0.8f, 1.2f);
        host.Step(2);
        Assert.Equal(new Vector3(2, 0, 0), script.transform.localPosition);
        // Started fires once, and before finished.
        Assert.Equal(("started", "finished", 1), (calls[0], calls[1], calls.Count(c => c == "started")));
    }

    [Fact]
    public void APingPongHoldsAtTheEndThenRunsBackward()
    {
        var host = Start();
        var script = Animate(LoopType.PingPong, new AnimationData { destValue = Vector3.one, delayOnFinish = 0.5f });
        // At 1.2 seconds the entry has reached its end and holds there for its 0.5-second finish
        // delay.
        host.Step(1.2f);
        Assert.Equal(Vector3.one, script.transform.localPosition);
        host.Step(0.5f);
        // After the hold, a negative animation time marks the backward run, which returns near 0
        // within 1.2 seconds.
        Assert.True(script.GetCurrentAnimTime(0) < 0);
        Assert.True(host.Until(() => script.transform.localPosition.x < 0.02f, 1.2f));
    }

    [Fact]
    public void ALoopHoldsItsEndAndAnIncrementalOneContinuesFromItWrappingOnlyAngles()
    {
        var host = Start();
        var data = new AnimationData { animationType = AnimationType.Rotate, destValue = new Vector3(0, 90, 0), incremental = true };
        var script = Animate(LoopType.Loop, data);
        var plain = Animate(LoopType.Loop, new AnimationData { destValue = Vector3.right, delayOnFinish = 0.3f }).transform;
        var moved = Animate(LoopType.Loop, new AnimationData { destValue = new Vector3(200, 0, 0), incremental = true, delayOnFinish = 0.3f }).transform;
        var plainXs = new List<float>();
        var movedXs = new List<float>();
        // Samples both moving objects for 1.15 seconds, then only the incremental one for 2.4 more
        // seconds, 3.55 seconds in all.
        host.Until(() => { plainXs.Add(plain.localPosition.x); movedXs.Add(moved.localPosition.x); return false; }, 1.15f);
        host.Until(() => { movedXs.Add(moved.localPosition.x); return false; }, 2.4f);
        // Plain x only rises: 1.15 seconds falls inside its end hold, so it has not jumped back
        // yet.
        Assert.Equal(plainXs.OrderBy(x => x), plainXs);
        Assert.Equal(movedXs.OrderBy(x => x), movedXs);
        // The incremental mover keeps adding 200 per pass instead of restarting, so after 3.55
        // seconds it is past 400.
        Assert.True(movedXs.Last() > 400);
        // Rotation passes run 0-90, 90-180, 180-270 and 270-360, so at 3.55 seconds the fourth
        // pass is 0.55 in: 270 + 0.55 × 90 ≈ 319.5.
        Assert.Equal((270, 360), (data.startValue.y, data.destValue.y));
        Assert.InRange(script.transform.localEulerAngles.y, 295, 320);
        host.Step(1);
        // Past 360 the angles wrap back to 0→90, while the position in the other mover kept
        // growing.
        Assert.Equal((0, 90), (data.startValue.y, data.destValue.y));
    }

    [Fact]
    public void StepCallbacksFireOncePerPassWithTheEntryIndex()
    {
        var host = Start();
        var script = Animate(LoopType.Loop, new AnimationData { destValue = Vector3.one }, new AnimationData { destValue = Vector3.up });
        var steps = new List<int>();
        // Both callbacks watch the 0.5 point of each pass. In 2.2 seconds there are two passes,
        // each firing for entry 0 and then entry 1, in registration order.
        script.OnAnimationStep(0.5f, steps.Add);
        script.OnAnimationStep(0.5f, index => steps.Add(10 + index));
        host.Step(2.2f);
        Assert.Equal(new[] { 0, 10, 1, 11, 0, 10, 1, 11 }, steps);
    }

    [Fact]
    public void PhysicsAnimationsMoveTheBodyInFixedStepsAndScaleInWorldSpace()
    {
        var host = Start();
        var parent = new GameObject("Parent");
        parent.transform.localScale = Vector3.one * 2;
        var child = new GameObject("Child");
        child.transform.SetParent(parent.transform, false);
        // The parent's scale of 2 doubles the child's local move: local (1,0,0) becomes world
        // (2,0,0). A world scale of 4 under that parent leaves a local scale of 2.
        var script = Animate(LoopType.Once, new AnimationData { transform = child.transform, destValue = Vector3.right },
            new AnimationData { transform = child.transform, animationType = AnimationType.Scale, localSpace = false, startValue = Vector3.one * 2, destValue = Vector3.one * 4 });
        script.animatePhysics = true;
        host.Step(1.5f);

        // Animating physics gives the child a kinematic Rigidbody.
        Assert.True(child.GetComponent<Rigidbody>().isKinematic);
        Assert.True(Vector3.Distance(new Vector3(2, 0, 0), child.transform.position) < 1e-3f);
        Assert.Equal(Vector3.one * 2, child.transform.localScale);
    }

    [Fact]
    public void TheSwingPositionRunsFromStartToDestinationAngle()
    {
        var host = Start();
        // The swing position reads 0 at the start angle of 40, about 0.5 halfway and 1 at -40.
        var script = Animate(LoopType.Once, new AnimationData { animationType = AnimationType.Rotate, startValue = new Vector3(40, 0, 0), destValue = new Vector3(-40, 0, 0) });
        host.Step(0.05f);
        Assert.InRange(script.GetSwingPosition(), 0, 0.06f);
        host.Step(0.45f);
        Assert.InRange(script.GetSwingPosition(), 0.45f, 0.55f);
        host.Step(1);
        Assert.Equal(1, script.GetSwingPosition(), 3);
    }

    [Fact]
    public void AShakeJittersAroundItsRestAndReturns()
    {
        var host = Start();
        var shake = new GameObject("Shaken").AddComponent<Shake>();
        shake.transform.localPosition = Vector3.one;
        var done = false;
        // While shaking, the offset from rest stays within 0.1, and after the shake ends the
        // callback has fired and the object is back at rest.
        shake.ShakeTrigger(0.3f, 0.1f, () => done = true);
        host.Step(0.1f);
        Assert.True(shake.IsActive);
        Assert.InRange(Vector3.Distance(Vector3.one, shake.transform.localPosition), 0.001f, 0.101f);
        host.Step(0.3f);
        Assert.True(done);
        Assert.Equal(Vector3.one, shake.transform.localPosition);

        shake.ShakeTrigger(0.05f);
        host.Step(0.1f);
        // StopShaking puts the object back at rest at once.
        shake.StopShaking();
        Assert.Equal(Vector3.one, shake.transform.localPosition);

        shake.transform.localPosition = Vector3.zero;
        // With the time scale at 0 the shake still completes and ends at its new rest.
        Time.timeScale = 0;
        done = false;
        shake.ShakeTrigger(0.3f, 0.1f, () => done = true);
        host.Step(0.4f);
        Assert.True(done);
        Assert.Equal(Vector3.zero, shake.transform.localPosition);
    }

    [Fact]
    public void TheColliderBridgeForwardsChildCollidersToTheListener()
    {
        var host = Start();
        var root = new GameObject("Listened");
        // The root stays inactive until the child collider exists. Unity runs the listener's Awake
        // only when the root is activated.
        root.SetActive(false);
        var child = new GameObject("Child");
        child.transform.SetParent(root.transform, false);
        child.AddComponent<BoxCollider>();
        child.AddComponent<Rigidbody>().useGravity = false;
        var listener = root.AddComponent<ColliderListener>();
        root.SetActive(true);
        var events = new List<string>();
        listener.onCollisionEnter += collision => events.Add("collision " + collision.gameObject.name);
        listener.onTriggerEnter += other => events.Add("trigger " + other.name);

        var wall = new GameObject("Wall");
        // Wall and gate sit far from other objects. The child is moved onto each in turn and
        // stepped once, giving one collision and then one trigger.
        wall.transform.position = new Vector3(100, 0, 5);
        wall.AddComponent<BoxCollider>();
        var gate = new GameObject("Gate");
        gate.transform.position = new Vector3(100, 0, 10);
        gate.AddComponent<BoxCollider>().isTrigger = true;
        foreach (var z in new[] { 5f, 10f })
        {
            child.transform.position = new Vector3(100, 0, z);
            host.Step(0.05f);
        }

        Assert.Equal(new[] { "collision Wall", "trigger Gate" }, events);
    }

    [Fact]
    public void ThePoolReusesReturnedObjectsOfTheirPrefab()
    {
        Start();
        var prefab = new GameObject("Prefab");
        var pool = new PoolManager();
        pool.SetUnits(new List<GameObject> { prefab });
        // With nothing returned yet, each call creates a new object whose PoolObjectFlag records
        // the prefab as its Spawner.
        var first = pool.GetObjectFromPool(0);
        var second = pool.GetObjectFromPool(0);
        Assert.NotSame(first, second);
        Assert.Same(prefab, first.GetComponent<PoolObjectFlag>().Spawner);

        // A returned object is deactivated, and the next request for that prefab hands the same
        // object back, active again.
        pool.AddObjectToPool(first);
        Assert.False(first.activeSelf);
        Assert.Same(first, pool.GetObjectFromPool(0));
        Assert.True(first.activeSelf);
    }

    [Fact]
    public void ListExtensionsShuffleWithTheirAssignmentsAndPickItems()
    {
        var original = Enumerable.Range(0, 20).ToList();
        var list = original.ToList();
        // Shuffle reorders the list in place and returns where each item came from, so list[k]
        // equals original[assignments[k]].
        var assignments = list.Shuffle();
        Assert.NotEqual(original, list);
        Assert.Equal(list, assignments.Select(i => original[i]));
        Assert.Contains(list.RandomItem(), original);
        Assert.Equal(list[19], list.LastItem());
    }

    [Fact]
    public void FloatAndConversionExtensionsFollowTheirDefinitions()
    {
        // With equal operands, the expected results are EqualTo true, GreaterThan false and
        // LessThan true.
        Assert.Equal((true, false, true), (1f.EqualTo(1f), 1f.GreaterThan(1f), 1f.LessThan(1f)));
        Assert.True(2f.GreaterThan(1f) && !2f.LessThan(1f));
        // Rotating (1,0) by 90 gives (0,1). Rotating right by 90 about up gives (0,0,-1).
        Assert.True((new Vector2(0, 1) - new Vector2(1, 0).Rotate(90)).magnitude < 1e-5f);
        Assert.True(Vector3.Distance(new Vector3(0, 0, -1), Vector3.right.Rotate(90, Vector3.up)) < 1e-5f);
        // The projection onto right keeps only the x component.
        Assert.Equal(new Vector3(2, 0, 0), new Vector3(2, 3, 0).ProjectedVector(Vector3.right));

        Start();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
        // On a 1080×1920 canvas, screen point (1080,960) maps to zero in the default mode and to
        // (540,0) in ScreenSpaceCamera mode.
        Assert.Equal(Vector2.zero, new Vector2(1080, 960).ScreenToCanvasPosition(canvas));
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        Assert.Equal(new Vector2(540, 0), new Vector2(1080, 960).ScreenToCanvasPosition(canvas));
    }

    [Fact]
    public void FakeNicknamesAvoidRepeatingAnIndex()
    {
        // A fixed seed makes the draw repeatable. Sixty names may repeat at most twice.
        UnityEngine.Random.InitState(7);
        var names = Enumerable.Range(0, 60).Select(i => FakeNicknames.GetRandomName()).ToList();
        Assert.InRange(names.Distinct().Count(), 58, 60);
    }

    [Fact]
    public void TheRampRecordingStartsOnTheRampAndEndsOnTheGround()
    {
        Start();
        // The true argument finds the PhysicsSimulation even on an inactive object in stage 15.
        var simulation = GamePlayManager.Instance.stages.Single(s => s.stageId == 15).GetComponentInChildren<PhysicsSimulation>(true);
        var points = simulation.rampData.movePoints;
        Assert.Equal(PointState.onRamp, points[0].state);
        Assert.Equal(PointState.finished, points.Last().state);
        Assert.Contains(points, p => p.state == PointState.onAir);
        // Zip pairs each point with the next, and z must rise strictly along the recording.
        Assert.All(points.Zip(points.Skip(1)), pair => Assert.True(pair.Second.point.z > pair.First.point.z));

        simulation.testPlayer.transform.position += Vector3.up;
        // ResetPlayer moves the test player back to the first recorded point, converted to world
        // space.
        simulation.ResetPlayer();
        Assert.Equal(simulation.transform.TransformPoint(points[0].point), simulation.testPlayer.transform.position);
        simulation.UpdateMovePoints();
        // UpdateMovePoints fills the private movePoints list, which must match rampData's points
        // element by element.
        Assert.Equal(points, (List<PointData>)typeof(PhysicsSimulation).GetField("movePoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(simulation));
    }

    [Fact]
    public void SpawnRopeReplacesTheChainOfJointedSegments()
    {
        var host = Start(Levels("", "301.13"));
        var rope = LevelManager.Instance.GetStage(0).GetComponentInChildren<RopeSpawn>();
        host.Do("menu Rope Spawn Rope");
        // The rope's segments are kept in the private rigids list, read here through reflection.
        var rigids = (List<Rigidbody>)typeof(RopeSpawn).GetField("rigids", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(rope);
        Assert.Equal(6, rigids.Count);
        // The first of the six segments is kinematic and anchors the rope. The last is free, and
        // each segment's joint connects to the one before it, so the end hangs 5 below the anchor.
        Assert.True(rigids[0].isKinematic && !rigids[5].isKinematic);
        Assert.All(Enumerable.Range(1, 5), i => Assert.Same(rigids[i - 1], rigids[i].GetComponent<CharacterJoint>().connectedBody));
        Assert.Equal(rigids[0].transform.position.y - 5, rigids[5].transform.position.y, 3);
    }

    [Fact]
    public void GameManagerRaisesUpdateEventsAndScalesTheFixedStep()
    {
        var host = Start();
        var counts = new int[3];
        var game = GameManager.Instance;
        game.onUpdate += () => counts[0]++;
        game.onLateUpdate += () => counts[1]++;
        game.onFixedUpdate += () => counts[2]++;
        // At time scale 0.5, one second gives 60 update and late-update events. The fixed step
        // becomes 0.01, and 0.5 seconds of game time ÷ 0.01 ≈ 50 fixed updates.
        Time.timeScale = 0.5f;
        host.Step(1);
        Assert.Equal((60, 60), (counts[0], counts[1]));
        Assert.Equal(0.01f, Time.fixedDeltaTime, 5);
        Assert.InRange(counts[2], 49, 51);
    }
}
