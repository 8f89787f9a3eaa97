/// <summary>
/// Position states of a point: ground, air, ramp, or finished.
/// </summary>
public enum PointState
{
    onGround,
    onAir,
    onRamp,
    finished
}
