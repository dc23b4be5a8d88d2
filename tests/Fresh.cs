using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start in this process, as a new launch of the game would be: its own prefs file, the
/// game's singletons cleared, an empty scene and a seeded Random.
/// </summary>
public static class Fresh
{
    public static string Start(int seed = 1)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", prefs);
        Relaunch();
        UnityEngine.Random.InitState(seed);
        return prefs;
    }

    /// <summary>A new launch on the same prefs file.</summary>
    public static void Relaunch()
    {
        Clear(typeof(Settings), "_Instance");
        foreach (string field in new[] { "_Achievements", "_AchievementHandler", "_AuthenticationHandler", "_Account" })
        {
            Clear(typeof(Platform), field);
        }
        Platform.HasTouchInput = false;
        Engine.Reset();
    }

    /// <summary>The 17 achievements, completed by one report or by the given count.</summary>
    public static AchievementDefinition[] Definitions(int increments = 1)
    {
        AchievementDefinition[] definitions = new AchievementDefinition[(int)AchievementType.Count];
        for (int i = 0; i < definitions.Length; i++)
        {
            definitions[i].title = ((AchievementType)i).ToString();
            definitions[i].increments = increments;
        }
        return definitions;
    }

    static void Clear(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }
}
