using UnityEngine;

/// <summary>The "Game" scene, as its scene file would hold it.</summary>
public static class GameScene
{
    public static void Build()
    {
    }
}
