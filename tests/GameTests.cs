/*
 * Plays whole runs of the Game scene through host commands such as wait, key, touch, click, tap
 * and show, then checks the printed scene, object positions and player state. Play.Calm or
 * Play.Run starts each run and returns its World, Host.Find reads active objects by name, and X
 * gives an object's world x. Waits are given in game seconds, so the expected positions, fuel,
 * scores and timings follow from the run's speed and rules, traced in the comments below.
 */
using UnityEngine;
using Xunit;

/// <summary>Each game job through the Game scene that the host builds, seeded, driven by its commands.</summary>
public class GameTests
{
    static float X(string name)
    {
        // Find returns null when no active object has the name, so reading its position then
        // throws.
        return Host.Find(name).transform.position.x;
    }

    [Fact]
    public void TheTerrainScrollsAPointASecondAndBlocksRecycleFaster()
    {
        World world = Play.Calm();
        // The score text gains one point a second: 3 after 3.1 seconds.
        Assert.Contains("Score: Score: 3", Host.Run("wait 3.1", "show"));
        Assert.Equal(-15.5f, X("Block0"), 1);
        // Block1 sits 32 units ahead of Block0, the width of a block.
        Assert.Equal(32f, X("Block1") - X("Block0"), 3);
        Assert.NotNull(Host.Find("Tree(Clone)") ?? Host.Find("Bush(Clone)"));

        // Block 0 passes a whole width at 6.4 s and goes two widths ahead, and the speed rises.
        Host.Run("wait 4");
        // After 7.1 seconds Block0 is 32 units ahead of Block1, having moved from behind to in
        // front.
        Assert.Equal(32f, X("Block0") - X("Block1"), 3);
        float before = X("Block1");
        Host.Run("wait 1");
        // Block1 moves more than 5.05 units in the next second, which shows the speed has risen.
        Assert.True(before - X("Block1") > 5.05f);
        // Eight points after 8.1 seconds, still one a second.
        Assert.Equal(8, world.player.Score);
    }

    [Fact]
    public void SpaceJumpsAgainInTheAirAndTouchJumpsAtAFuelCost()
    {
        World world = Play.Calm(fuel: 20);
        Host.Run("wait 0.5", "key space", "wait 0.1");
        // The space press lifts the player above 0.5, and only the ground jump particles play.
        Assert.True(world.player.transform.position.y > 0.5f);
        Assert.Contains("particles playing", Host.Run("where JumpUp0"));
        Assert.Contains("particles stopped", Host.Run("where JumpAir0"));
        Host.Run("key space");
        Assert.Contains("particles playing", Host.Run("where JumpAir0"));
        // A second press in the air plays the air jump particles; fuel reads 18.
        Assert.Equal(18, world.player.Fuel);

        // A third press in the air does nothing; back on the ground a touch jumps.
        Host.Run("key space");
        // Fuel stays at 18, so the third press did nothing.
        Assert.Equal(18, world.player.Fuel);
        Host.Run("wait 1", "touch", "wait 0.1");
        Assert.True(world.player.transform.position.y > 0.5f);
        // After a second back on the ground a touch jumps, and fuel reads 16.
        Assert.Equal(16, world.player.Fuel);
    }

    [Fact]
    public void FuelDrainsTheBarFlashesWhenLowAndTheRunEndsAtZero()
    {
        World world = Play.Calm(fuel: 7);
        // With 7 fuel, the fill is 0.86 after 1.1 seconds, about 6 / 7, so fuel drains one unit a
        // second.
        Assert.Contains("FuelBar fill 0.86", Host.Run("wait 1.1", "show"));
        Host.Run("wait 1.1");
        GameUI ui = world.gameUI;
        Assert.Equal(Color.white, ui.fuelBar.color);
        bool flashed = false;
        // The color is sampled every 0.05 seconds for three seconds, since one sample could fall
        // on a white moment of the flash.
        for (int i = 0; i < 60; i++)
        {
            Host.Run("wait 0.05");
            flashed |= ui.fuelBar.color != Color.white;
        }
        Assert.True(flashed);
        Assert.Null(Host.Find("GameOver"));
        // No game over yet; three seconds later the results show a seven-second run, matching 7
        // fuel at one unit a second.
        Assert.Contains("ClockCount: 7s", Host.Run("wait 3", "show"));
    }

    [Fact]
    public void MangoesAddFuelScoreAndStreakAndShowTheFirstAchievement()
    {
        World world = Play.Run();
        string shown = Host.Run("wait 1", "show");
        // The first mango of a Play.Run layout is taken within a second: one mango, fuel 18, score
        // 2, streak 1 and the first achievement shown.
        Assert.Equal(1, world.player.MangoCount);
        Assert.Equal(18, world.player.Fuel);
        Assert.Contains("Score: Score: 2", shown);
        Assert.Contains("Streak: 1 streak", shown);
        Assert.Contains("AchievementTitle: First Mango", shown);
        // By 4.5 seconds the streak has reached 3.
        Assert.Contains("Streak: 3 streak", Host.Run("wait 3.5", "show"));
    }

    [Fact]
    public void AShieldProtectsFromObstaclesAndFlickersOut()
    {
        World world = Play.Calm();
        world.generatePickups = true;
        foreach (Block block in world.blocks)
        {
            // Entry 0, the shield, gets probability 1 on every block, so a shield is soon
            // collected.
            block.pickups.pickups[0].probability = 1f;
        }
        Assert.True(Play.Until(() => world.player.ShieldCount > 0));
        // Pickups are turned off and the shields left on the ground hidden, so no second shield is
        // taken and the count stays at 1.
        world.generatePickups = false;
        Play.HideAll("ShieldPickup(Clone)");
        Assert.NotNull(Host.Find("Shield"));

        Play.ObstacleOnPlayer(world);
        // With the shield up, an obstacle on the player does not end the run.
        Host.Run("wait 1");
        Assert.Null(Host.Find("GameOver"));
        Assert.True(Play.Until(() => Host.Find("Shield") == null));
        Play.ObstacleOnPlayer(world);
        // Once the shield is gone a second obstacle ends the run, and the results count one
        // shield.
        Assert.Contains("ShieldCount: 1", Host.Run("wait 0.1", "show"));
    }

    [Fact]
    public void AWallOrAnObstacleEndsTheRunAndGameOverShowsItsResults()
    {
        Play.Run();
        Settings.Instance.AddScore(new HighScore("Alice", 90));
        Settings.Instance.AddScore(new HighScore("Alice", 80));
        Settings.Instance.AddScore(new HighScore("Alice", 5));
        // Three stored scores, 90, 80 and 5, are added before the run ends.
        Host.Run("wait 4.6");
        Assert.Null(Host.Find("GameOver"));
        // No game over at 4.6 seconds, but there is one by 4.8: three mangoes, a four-second clock
        // and 10 points.
        string over = Host.Run("wait 0.2", "show");
        Assert.Contains("MangoCount: 3", over);
        Assert.Contains("ShieldCount: 0", over);
        Assert.Contains("ClockCount: 4s", over);
        Assert.Contains("ScoreCount: 10", over);
        Assert.Contains("Tip: <b>tip:</b> ", over);

        string scores = Host.Run("click HighScores", "show");
        // Only the run's own 10 is bold; the 90 and 5 lines end right after the number, with no
        // marker.
        Assert.Contains("Score: 10 (bold)", scores);
        Assert.Contains("Score: 90\n", scores);
        Assert.Contains("Score: 5\n", scores);

        World world = Play.Calm();
        Host.Run("wait 1");
        Play.ObstacleOnPlayer(world);
        Host.Run("wait 0.1");
        // An obstacle on the player in a fresh calm run ends it within 0.1 seconds.
        Assert.NotNull(Host.Find("GameOver"));
    }

    [Fact]
    public void RestartByButtonOrBySpaceOnceTheReplayTimeoutIsOver()
    {
        // With a single tip, every game over still shows it.
        Play.Run().gameUI.tips = new[] { "Jump." };
        Host.Run("wait 5", "key space", "wait 0.1");
        // A space press five seconds in leaves the game over screen up, as the replay timeout is
        // not over yet.
        Assert.NotNull(Host.Find("GameOver"));
        Host.Run("wait 1.5", "key space", "wait 0.1");
        Assert.Null(Host.Find("GameOver"));
        // After 1.5 seconds more, space restarts the run at a score of 0.
        Assert.Contains("Score: Score: 0", Host.Run("show"));

        // The second run must reach its game over within six game seconds; the task's 30-second
        // limit fails the test if it hangs.
        Assert.True(System.Threading.Tasks.Task.Run(() => Host.Run("wait 6")).Wait(30000), "the second game over hangs");
        // With "Jump." as the only tip, the second game over shows it too.
        Assert.Contains("Tip: <b>tip:</b> Jump.", Host.Run("show"));
        Host.Run("click Restart", "wait 0.1");
        Assert.Null(Host.Find("GameOver"));
    }

    [Fact]
    public void EscapeAndThePauseButtonPauseAndResume()
    {
        World world = Play.Calm();
        Host.Run("wait 1", "key escape");
        Assert.NotNull(Host.Find("PausePanel"));
        float x = X("Block0");
        Host.Run("wait 2");
        // While paused, Block0 stays at the same x over two seconds.
        Assert.Equal(x, X("Block0"));
        Host.Run("key escape", "wait 0.5");
        Assert.Null(Host.Find("PausePanel"));
        // After escape again the panel closes and Block0 moves left once more.
        Assert.True(X("Block0") < x);

        Host.Run("click Pause");
        Assert.Contains("PausePanel", Host.Run("show"));
        Host.Run("click Resume");
        Assert.Null(Host.Find("PausePanel"));
        // Resume closes the panel and the Pause button is shown again.
        Assert.NotNull(Host.Find("Pause"));
    }

    [Fact]
    public void TheSoundButtonCyclesThreeLevelsAndIsSaved()
    {
        Play.Calm();
        Host.Run("click Sound");
        // Clicks cycle None, Minimal, Full; the third click returns to the level the run started
        // with.
        Assert.Equal(SoundLevel.None, Settings.Instance.Sound);
        Host.Run("click Sound");
        Assert.Equal(SoundLevel.Minimal, Settings.Instance.Sound);
        // Minimal is stored under soundLevel as 1.
        Assert.Equal(1, PlayerPrefs.GetInt("soundLevel"));
        Host.Run("click Sound");
        Assert.Equal(SoundLevel.Full, Settings.Instance.Sound);
    }

    [Fact]
    public void QuitReturnsToTheMenuWhoseAchievementsPageShowsTheRunsAchievements()
    {
        Play.Run();
        Host.Run("wait 1", "click Pause", "click Quit");
        // Quit from the pause panel loads the Menu scene.
        Assert.Equal("Menu", Engine.sceneName);
        string shown = Host.Run("click Achievements", "show");
        Assert.Contains("Unlocked", shown);
        // The run's first achievement is listed as unlocked, and its progress pref reads 1.
        Assert.True(PlayerPrefs.GetInt("localAProgress00") == 1);
    }

    [Fact]
    public void TutorialHintsShowOnTheFirstRunsAndTheStepAdvancesAndIsSaved()
    {
        Play.Run();
        // The first run shows a space hint.
        Assert.Contains("SpaceHint(Clone)", Host.Run("wait 0.1", "show"));
        Host.Run("wait 4.5", "key space", "wait 1.5");
        // A jump at 4.6 seconds moves the tutorial to step 2.
        Assert.Equal(2, Settings.Instance.TutorialStep);
        Assert.True(Play.Until(() => Host.Find("GameOver") != null));
        // The saved tutorial pref reads 2 once the run has ended.
        Assert.Equal(2, PlayerPrefs.GetInt("tutorial"));

        // Past the tutorial, a run has no hints.
        Play.Calm();
        // A calm run afterwards shows no hint at all.
        Assert.DoesNotContain("Hint", Host.Run("wait 0.1", "show"));
    }

    [Fact]
    public void TheWeatherTurnsRainyAndBackWithRainOnTheBlocks()
    {
        World world = Play.Calm();
        Assert.True(Play.Until(() => world.weather.Rainy));
        // While it rains, both blocks' rain particles play; when it clears, they stop.
        Assert.Contains("particles playing", Host.Run("where Rain0"));
        Assert.Contains("particles playing", Host.Run("where Rain1"));
        Assert.True(Play.Until(() => !world.weather.Rainy));
        Assert.Contains("particles stopped", Host.Run("where Rain0"));
    }

    [Fact]
    public void TheCritterCrossesAndATapOnItPlaysItsParticles()
    {
        World world = Play.Calm();
        // A critter with nothing to carry still comes back.
        world.critterCarry = new GameObject[0];
        Assert.True(Play.Until(() => Host.Find("Critter") != null));
        Vector3 at = world.critter.transform.position;
        // Invariant culture keeps a decimal point in the coordinates, which the tap command
        // parses; a tap 3 units right of the critter misses it.
        Host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", at.x + 3, at.y));
        Assert.False(world.critterParticles.isPlaying);
        at = world.critter.transform.position;
        Host.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
        // A tap on the critter's position plays its particles.
        Assert.Contains("particles playing", Host.Run("where Critter"));
        Assert.True(Play.Until(() => Host.Find("Critter") == null));
        // After the critter leaves, a new crossing must start; the task's 30-second limit fails
        // the test if it never comes.
        Assert.True(System.Threading.Tasks.Task.Run(() => Assert.True(Play.Until(() => Host.Find("Critter") != null))).Wait(30000), "the next crossing hangs");
    }
}
