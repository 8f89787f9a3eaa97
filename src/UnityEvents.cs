/// <summary>
/// A callback type with no parameters and no result.
/// </summary>
public delegate void UnityEvents();
