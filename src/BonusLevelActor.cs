/// <summary>
/// Adds nothing to ActorControllerBase and serves as the component type for bonus-level actors.
/// </summary>
public class BonusLevelActor : ActorControllerBase
{
}
