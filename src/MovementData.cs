using UnityEngine;

/// <summary>
/// One move request: mode, offset to the target point, and spline direction.
/// </summary>
public class MovementData
{
    public MoveType MoveType;
    public Vector3 MoveDistance;
    public Vector3 MoveDirection;
}
