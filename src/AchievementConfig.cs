/*
 * Holds the achievement definitions set in the Unity inspector.
 */
using UnityEngine;

public class AchievementConfig : MonoBehaviour
{
    public AchievementDefinition[] achievements;
}
