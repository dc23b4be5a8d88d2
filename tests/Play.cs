using UnityEngine;

/// <summary>Starts a run from the menu, as `click Play` does, and reaches into the Game scene.</summary>
public static class Play
{
    /// <summary>
    /// A fresh start with a named account, sharing scores or not, then Play: the Game scene is
    /// built and awake, its Start is next frame.
    /// </summary>
    public static World Run(int seed = 1, bool share = false)
    {
        Fresh.Start(seed);
        PlayerPrefs.SetInt("shareScores", share ? 1 : 0);
        Host.LaunchNamed();
        Host.Run("click Play");
        return World;
    }

    public static World World => Host.Find("World").GetComponent<World>();

    /// <summary>
    /// A calm run, past the tutorial: flat ground, no obstacles, no pickups and plenty of fuel, so
    /// it lasts as long as a test needs.
    /// </summary>
    public static World Calm(int seed = 1, int fuel = 1000)
    {
        World world = Run(seed);
        Settings.Instance.TutorialStep = 9;
        foreach (Block block in world.blocks)
        {
            block.ground.maxStep = 0;
            block.obstacles.probabilityBase = -1;
            block.obstacles.probabilityIncrement = 0;
        }
        world.generatePickups = false;
        world.player.initialFuel = world.player.maximumFuel = fuel;
        return world;
    }

    /// <summary>Waits up to a minute, a second at a time, until the condition holds.</summary>
    public static bool Until(System.Func<bool> condition)
    {
        for (int i = 0; i < 60 && !condition(); i++)
        {
            Host.Run("wait 1");
        }
        return condition();
    }

    /// <summary>Puts a pooled copy of the obstacle prefab where the player stands.</summary>
    public static void ObstacleOnPlayer(World world)
    {
        GameObject obstacle = world.PoolAllocate(world.blocks[0].obstacles.prefabs[0]).instance;
        obstacle.transform.position = world.player.transform.position;
    }

    /// <summary>Switches off every active object of that name, as if it were gone from the level.</summary>
    public static void HideAll(string name)
    {
        for (GameObject go = Host.Find(name); go != null; go = Host.Find(name))
        {
            go.SetActive(false);
        }
    }
}
