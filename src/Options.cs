using UnityEngine;

/// <summary>
/// The various quality levels the user can select.
/// </summary>
public enum QualityLevel
{
    /// <summary>
    /// Low is 0, so an unassigned QualityLevel defaults to Low.
    /// </summary>
    Low,
    Medium,
    High,
}

// Sound volume options.
public enum SoundLevel
{
    None,
    Minimal,
    Full
}
