using UnityEngine;

/// <summary>
/// Holds data about an individual achievement.
/// </summary>
[System.Serializable]
public struct AchievementDefinition
{
    public string title, description;
    public int increments;
    public Sprite imageComplete, imageIncomplete;
    public Color color;
    public string android, ios;
}

/// <summary>
/// The achievements that can be earned.
/// </summary>
public enum AchievementType
{
    FirstMango,
    FirstShield,
    PointsA,
    PointsB,
    PointsC,
    MangoTotalA,
    MangoTotalB,
    MangoTotalC,
    MangoStreakA,
    MangoStreakB,
    MangoStreakC,
    NoShield,
    ShieldStreakA,
    ShieldStreakB,
    GameTotalA,
    GameTotalB,
    GameTotalC,
    /// <summary>
    /// Count must stay the last member: its value then equals the number of achievements before it,
    /// so it can size arrays indexed by AchievementType.
    /// </summary>
    Count
}
