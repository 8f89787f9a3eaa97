namespace GameUI
{
    /// <summary>
    /// Outcome of a finished race: failed, stage advanced, or season completed.
    /// </summary>
    public enum GameFinishState
    {
        Failed,
        LevelCompleted,
        SeasonCompleted
    }
}
