/*
 * Editor tool run from the context menu that bakes a ramp path. It steps physics by hand with
 * testPlayer for up to 120 fixed steps. Each step records the body's position in this object's
 * local space together with a ground state from raycasts. The result is copied into rampData for
 * RampAnim to replay.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicsSimulation : MonoBehaviour
{
    private List<PointData> movePoints = new List<PointData>();
    public RampData rampData;

    public float gravity = 9.81f;
    public float moveSpeed = 0.5f;
    public Rigidbody testPlayer;
    private Vector3 startPosition;

    private static PhysicsSimulation instance;
    /// <summary>
    /// Lazily located with FindObjectOfType on first access and cached afterwards.
    /// </summary>
    public static PhysicsSimulation Instance { get { if (instance == null) instance = (PhysicsSimulation)FindObjectOfType(typeof(PhysicsSimulation)); return instance; } }

    public LayerMask playerLayer;

    [ContextMenu("Slider Simulation")]
    public void SliderSimulation()
    {
        startPosition = testPlayer.transform.position;

        // With autoSimulation off, only the Physics.Simulate calls below advance physics; it is
        // turned back on after the loop.
        Physics.autoSimulation = false;

        movePoints.Clear();

        float time = 0;

        int simulationCount = 120;
        bool isStarted = false;

        ResetRigid();
        testPlayer.velocity = Vector3.forward * moveSpeed;

        for (int i = 0; i < simulationCount; i++)
        {
            // Stored in local space so RampAnim can map points back with TransformPoint.
            Vector3 point = transform.InverseTransformPoint(testPlayer.transform.position);
            // The state is sampled before the step, so each point is paired with the state at that
            // same position.
            PointState rampState = GetPointState();

            if (rampState == PointState.onRamp)
            {
                isStarted = true;
            }

            PointData movePoint = new PointData(point, rampState);
            movePoints.Add(movePoint);

            Physics.Simulate(Time.fixedDeltaTime);
            float gravityMultiplier = 1;
            if (!isStarted)
            {
                // Before the body first touches the ramp, airborne steps get double gravity; after
                // that, gravity stays normal.
                gravityMultiplier = (rampState == PointState.onAir) ? 2 : 1;
            }

            // Force mode, so the added acceleration is gravity × multiplier / mass, applied on the
            // next Simulate.
            testPlayer.AddForce(Vector3.down * gravity * gravityMultiplier);

            if (rampState == PointState.finished)
            {
                // Ends the loop after this iteration, making the finished point the last one
                // recorded.
                i = simulationCount;
            }

            // Adds one fixed step per recorded point: for example, 120 points at 0.02 s print 2.4.
            time += Time.fixedDeltaTime;
        }
        print("Slider Simulation Time : " + time);
        Physics.autoSimulation = true;

        ResetRigid();
        rampData.UpdateMovePoints(movePoints);

        DebugSimulation();
    }

    [ContextMenu("Test State")]
    public void TestState()
    {
        print(GetPointState().ToString());
    }

    /// <summary>
    /// Prints the counts of onGround, onAir and onRamp points in that order; finished points are
    /// not counted.
    /// </summary>
    void DebugSimulation()
    {
        int onGroup = movePoints.FindAll(m => m.state == PointState.onGround).Count;
        int onAir = movePoints.FindAll(m => m.state == PointState.onAir).Count;
        int onRamp = movePoints.FindAll(m => m.state == PointState.onRamp).Count;

        print(onGroup);
        print(onAir);
        print(onRamp);
    }

    PointState GetPointState()
    {
        PointState rampState = PointState.onGround;
        RaycastHit hit;

        // The ray starts 0.1 above the body, so the 0.62 probe reaches 0.52 below it and the 0.2
        // probe reaches 0.1 below.
        Vector3 startPoint = testPlayer.transform.position + Vector3.up * 0.1f;

        if (Physics.Raycast(startPoint, Vector3.down, out hit, 0.62f, playerLayer))
        {
            if (hit.transform.tag == "Ramp")
            {
                rampState = PointState.onRamp;
            }
            else if (hit.transform.tag == "Ground")
            {
                // Ground counts as finished only when any playerLayer hit lies within 0.1 below
                // the body; farther ground counts as airborne.
                if (Physics.Raycast(startPoint, Vector3.down, out hit, 0.2f, playerLayer))
                {
                    rampState = PointState.finished;
                }
                else
                {
                    rampState = PointState.onAir;
                }
            }
            else
            {
                rampState = PointState.onGround;
            }
        }
        else
        {
            rampState = PointState.onAir;
        }

        return rampState;
    }

    /// <summary>
    /// Clears motion and rotation but leaves the position unchanged.
    /// </summary>
    void ResetRigid()
    {
        testPlayer.velocity = Vector3.zero;
        testPlayer.angularVelocity = Vector3.zero;
        testPlayer.transform.eulerAngles = Vector3.zero;
    }

    [ContextMenu("Reset Simulation")]
    public void ResetPlayer()
    {
        movePoints.Clear();
        // startPosition is only set by SliderSimulation.
        testPlayer.transform.position = startPosition;
    }

    public RampData GetRampData()
    {
        return rampData;
    }

    /// <summary>
    /// Copies the asset's points into the local list, the reverse direction of SliderSimulation.
    /// </summary>
    [ContextMenu("Update Move Points")]
    public void UpdateMovePoints()
    {
        movePoints.Clear();
        foreach (PointData pointData in rampData.movePoints)
        {
            movePoints.Add(pointData);
        }
    }

    void OnDrawGizmos()
    {
    }
}
