using UnityEngine;

/// <summary>
/// Receives notifications when achievements are completed.
/// </summary>
public interface IAchievementHandler
{
    /// <summary>
    /// Invoked when an achievement has been completed.
    /// </summary>
    /// <param name="achievement">Achievement that was completed.</param>
    void AchievementCompleted(Achievement achievement);
}
