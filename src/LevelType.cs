/// <summary>
/// Whether a level is a normal race or a bonus level.
/// </summary>
public enum LevelType
{
    NormalLevel,
    BonusLevel
}
