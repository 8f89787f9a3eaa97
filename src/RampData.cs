/*
 * ScriptableObject asset holding a baked ramp path: each PointData pairs a position in the
 * simulation object's local space with a PointState.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RampData", menuName = "RampData/Create New Data", order = 1)]
public class RampData : ScriptableObject
{
    public List<PointData> movePoints = new List<PointData>();

    public void UpdateMovePoints(List<PointData> movePoints)
    {
        // Copies the element references into this list, so a later Clear of the source list leaves
        // the asset's points intact.
        this.movePoints.Clear();
        foreach (PointData pointData in movePoints)
        {
            this.movePoints.Add(pointData);
        }
    }
}

[System.Serializable]
public class PointData
{
    public Vector3 point;
    public PointState state;

    public PointData(Vector3 point, PointState state)
    {
        this.point = point;
        this.state = state;
    }
}
