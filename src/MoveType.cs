/// <summary>
/// Movement modes that stage sections select for actor animation.
/// </summary>
public enum MoveType
{
    run,
    unbalancedRun,
    climbUp,
    climbForward,
    ladder,
    rope,
    zipline,
    ramp,
    swing,
    dance
}
