/*
 * Checks the generation and player rules directly on the objects of a started calm run instead of
 * through scene commands. Helpers reach private state by reflection: Shaped overwrites block 0's
 * ground heights, Trigger calls the player's private OnTriggerEnter as a contact would, and Pickup
 * takes a pickup from the world pool and resets it with a chosen counter. Each test calls Started
 * first so the world, its blocks and its player exist, then changes tuning fields such as maxStep
 * or probabilityBase before calling Generate, so generation reads the changed values. Placed lists
 * the active children that carry a SphereCollider.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules the game jobs rest on: ground, obstacles, pickups and the player's streak and crash rules.</summary>
public class GameRulesTests
{
    /// <summary>
    /// Instance and non-public only, which matches the private _heights field and OnTriggerEnter; a
    /// static member would not be found with these flags.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>A calm run that has started; nothing moves until the next command.</summary>
    static World Started()
    {
        World world = Play.Calm();
        // The short wait takes the run past its start; after that nothing moves until the next
        // host command, so a test can change objects without the scene advancing.
        Host.Run("wait 0.1");
        return world;
    }

    /// <summary>Gives block 0's ground these first heights and zero after them.</summary>
    static Ground Shaped(World world, params int[] heights)
    {
        // The length matches the columns Height reads, 0 to 2 * size - 1, and a new int array is
        // zero-filled. For example, Shaped(world, 1, 1, 1, 1) gives columns 0 to 3 height 1 and
        // every later column 0.
        int[] all = new int[world.size * 2];
        heights.CopyTo(all, 0);
        Ground ground = world.blocks[0].ground;
        // Writing the private array sets the heights without running Generate, so each assertion
        // depends only on the given numbers.
        typeof(Ground).GetField("_heights", Private).SetValue(ground, all);
        return ground;
    }

    static void Trigger(Player player, Component other)
    {
        // OnTriggerEnter takes the other object's Collider, so the helper passes that component
        // rather than the object itself.
        typeof(Player).GetMethod("OnTriggerEnter", Private).Invoke(player, new object[] { other.GetComponent<Collider>() });
    }

    static List<string> Placed(Component parent)
    {
        List<string> names = new List<string>();
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child = parent.transform.GetChild(i).gameObject;
            // Inactive children are pooled but not placed, and the SphereCollider check leaves out
            // children that have none.
            if (child.activeSelf && child.GetComponent<SphereCollider>() != null)
            {
                names.Add(child.name);
            }
        }
        return names;
    }

    /// <summary>A mango or shield pickup from the pool with the given pool count.</summary>
    static Pickup Pickup(World world, int entry, int counter)
    {
        Pickups pickups = world.blocks[0].pickups;
        // Entry 0 is the shield prefab and entry 1 the mango, as the tests below use them; Reset
        // ties the pickup to block 0's pickups with the last slot index and the given counter.
        Pickup pickup = world.PoolAllocate(pickups.pickups[entry].prefab).instance.GetComponent<Pickup>();
        pickup.Reset(world, pickups, pickups.maxPickups - 1, counter);
        return pickup;
    }

    [Fact]
    public void GroundStepsStayInRangeAfterFlatRunsAndJoinThePreviousBlock()
    {
        World world = Started();
        Ground first = world.blocks[0].ground;
        Ground next = world.blocks[1].ground;
        // A maxStep of 1 limits each change between neighbouring columns to -1, 0 or 1, which the
        // inner loop checks.
        first.maxStep = next.maxStep = 1;
        // With no previous ground, block 0 comes out flat: every column is height 0.
        first.Generate(null, 0, 9);
        for (int i = 0; i < 2 * world.size; i++)
        {
            Assert.Equal(0, first.Height(i));
        }
        // Blocks 2 to 11 are generated in turn, each on the one before; the swap at the end of the
        // pass keeps first holding the previous block.
        for (int block = 2; block < 12; block++)
        {
            next.Generate(first, block, 9);
            // The new block's column 0 must equal the previous block's last column, so the ground
            // joins without a step at the seam.
            Assert.Equal(first.Height(2 * world.size - 1), next.Height(0));
            // run counts the columns since the last step. A step passes if run has reached
            // minLength, or if i == run, which holds only before the block's first step. Example
            // with minLength 3: a step at i = 2 passes (run 2 equals i), then a step at i = 4
            // fails (run 2).
            int run = 0;
            for (int i = 1; i < 2 * world.size; i++)
            {
                int step = next.Height(i) - next.Height(i - 1);
                Assert.InRange(step, -1, 1);
                Assert.InRange(next.Height(i), next.heightRange.x, next.heightRange.y);
                run++;
                if (step != 0)
                {
                    Assert.True(run >= next.minLength || i == run, "a step before the flat run is long enough");
                    run = 0;
                }
            }
            (first, next) = (next, first);
        }
    }

    [Fact]
    public void CornersAndCliffsFollowTheNeighbouringHeights()
    {
        World world = Started();
        Ground ground = Shaped(world, 0, 0, 1, 1, 0, 0, 0, 0);
        // Around the up step from column 1 to 2 both columns give -1, around the down step from 3
        // to 4 both give 1, and flat column 6 gives 0.
        Assert.Equal(-1, ground.Corner(1));
        Assert.Equal(-1, ground.Corner(2));
        Assert.Equal(1, ground.Corner(3));
        Assert.Equal(1, ground.Corner(4));
        Assert.Equal(0, ground.Corner(6));

        // Of the columns checked, only the raised columns 2 and 3 and the edge column 0 are
        // cliffs; column 1, lower than its neighbour, is not, and with distance 2 column 6 sees
        // only zeros.
        Assert.True(ground.IsCliff(2));
        Assert.True(ground.IsCliff(3));
        Assert.False(ground.IsCliff(1));
        Assert.False(ground.IsCliff(6));
        Assert.True(ground.IsCliff(0));
        Assert.False(ground.IsCliff(6, 2));

        // Outside the array Height gives 0, or the second argument when one is passed, on both the
        // left (-1) and the right (2 * size) end.
        Assert.Equal(0, ground.Height(-3));
        Assert.Equal(7, ground.Height(-1, 7));
        Assert.Equal(7, ground.Height(2 * world.size, 7));

        // The distance reaches farther neighbours.
        ground = Shaped(world, 1, 1, 1, 1);
        // Column 1 sees heights of 1 within distance 1 (columns 0 to 2), but distance 3 reaches
        // column 4 at height 0, so it becomes a cliff.
        Assert.False(ground.IsCliff(1));
        Assert.True(ground.IsCliff(1, 3));
    }

    [Fact]
    public void ObstaclesAreNeverPlacedOnACliff()
    {
        World world = Started();
        int[] heights = new int[2 * world.size];
        for (int i = 0; i < heights.Length; i++)
        {
            // (i / 2) % 2 gives 0, 0, 1, 1, 0, 0, 1, 1 and so on: plateaus two columns wide, where
            // many columns are cliffs.
            heights[i] = (i / 2) % 2;
        }
        Ground ground = Shaped(world, heights);
        Obstacles obstacles = world.blocks[0].obstacles;
        // Both probability fields are set to 1 so obstacles are placed, and the cliff rule decides
        // where.
        obstacles.probabilityBase = obstacles.probabilityReset = 1;
        obstacles.Generate(ground, 2, 9);

        int placed = 0;
        for (int i = 0; i < obstacles.transform.childCount; i++)
        {
            Transform obstacle = obstacles.transform.GetChild(i);
            if (obstacle.gameObject.activeSelf)
            {
                placed++;
                // The offset from the ground's origin, floored, plus world.size gives the column.
                // Example: an obstacle 3.4 left of the origin gives floor(-3.4) = -4, so column
                // size - 4.
                int column = Mathf.FloorToInt(obstacle.position.x - ground.transform.position.x) + world.size;
                Assert.False(ground.IsCliff(column));
                Assert.Equal(ground.Height(column), obstacle.position.y);
            }
        }
        // At least one obstacle must be placed, and never more than maxObstacles.
        Assert.InRange(placed, 1, obstacles.maxObstacles);
    }

    [Fact]
    public void DecorationsNeverRepeatATypeNorPutACliffLimitedOneOnACliff()
    {
        World world = Started();
        int[] heights = new int[2 * world.size];
        for (int i = 0; i < heights.Length; i++)
        {
            // A climb of one per column, so each column differs in height from both neighbours.
            heights[i] = i;
        }
        Ground ground = Shaped(world, heights);
        Decorations decorations = world.blocks[0].decorations;
        decorations.probabilityBase = 1;
        // A tree fits anywhere; a stone fits no column of a steady climb.
        decorations.decorations = new[] { decorations.decorations[0], decorations.decorations[2] };
        // Generate runs on a task with a ten-second limit, so a generation that never returns
        // fails the test instead of stalling the whole run.
        Assert.True(System.Threading.Tasks.Task.Run(() => decorations.Generate(ground)).Wait(10000), "generation hangs");

        List<string> placed = new List<string>();
        for (int i = 0; i < decorations.transform.childCount; i++)
        {
            if (decorations.transform.GetChild(i).gameObject.activeSelf)
            {
                placed.Add(decorations.transform.GetChild(i).name);
            }
        }
        // Exactly one decoration is placed, a tree: the stone fits no column, and the tree type is
        // not placed twice.
        Assert.Single(placed);
        Assert.StartsWith("Tree", placed[0]);
    }

    [Fact]
    public void EachTutorialSpaceHintStandsWhereTheGroundStepsUp()
    {
        World world = Started();
        Ground first = world.blocks[0].ground;
        Ground next = world.blocks[1].ground;
        // next steps by at most 1 and keeps flat runs of at least 4, and both grounds are
        // generated as blocks 0 and 1, inside the tutorial.
        next.maxStep = 1;
        next.minLength = 4;
        first.Generate(null, 0, 0);
        next.Generate(first, 1, 0);

        int hints = 0;
        for (int i = 0; i < next.transform.childCount; i++)
        {
            Transform hint = next.transform.GetChild(i);
            if (hint.name == "SpaceHint(Clone)")
            {
                hints++;
                // The hint's offset from the block's origin, rounded, plus world.size gives its
                // column, which must be exactly one higher than the column before it.
                int column = Mathf.RoundToInt(hint.position.x - next.transform.position.x) + world.size;
                Assert.Equal(next.Height(column - 1) + 1, next.Height(column));
            }
        }
        // Block 1's safe runs end three times, so it climbs three steps.
        Assert.Equal(3, hints);
    }

    [Fact]
    public void PickupsTakeTheFirstEntryWhoseThresholdTheRollReaches()
    {
        World world = Started();
        // Pickups are switched on and both probability fields set to 1 so block 1 places its
        // pickups.
        world.generatePickups = true;
        Block block = world.blocks[1];
        block.pickups.probabilityBase = block.pickups.probabilityReset = 1;

        // Early tutorial blocks roll 1: only the mango's threshold reaches it.
        block.pickups.Generate(block.ground, block.obstacles, 3, 0);
        // Every placed pickup is a mango.
        Assert.All(Placed(block.pickups), name => Assert.Equal("Mango(Clone)", name));

        // Tutorial block 5 rolls 0 for its first pickup: the shield, the first entry.
        block.pickups.Generate(block.ground, block.obstacles, 5, 0);
        List<string> placed = Placed(block.pickups);
        // The shield comes first, the block is filled to maxPickups, and a shield hint is added
        // with it.
        Assert.Equal("ShieldPickup(Clone)", placed[0]);
        Assert.Equal(block.pickups.maxPickups, placed.Count);
        Assert.NotNull(Host.Find("ShieldHint(Clone)"));

        // Past the tutorial the roll is random, and one in ten or so is a shield.
        block.pickups.Generate(block.ground, block.obstacles, 6, 9);
        // The roll is random here, so the test only checks that at least one mango is among the
        // placed pickups.
        Assert.Contains("Mango(Clone)", Placed(block.pickups));
    }

    [Fact]
    public void StreaksGrowByOrderSurviveOneSkippedPickupAndEndOnAMiss()
    {
        World world = Started();
        Player player = world.player;
        int[] counters = { 1, 2, 4, 3, 5, 9 };
        // Expected streak after each counter: 1 and 2 go up in order; 4 skips 3 and the streak
        // holds at 2; taking 3 late counts both, giving 4; 5 gives 5; 9 skips three counters and
        // restarts at 1.
        int[] streaks = { 1, 2, 2, 4, 5, 1 };
        for (int i = 0; i < counters.Length; i++)
        {
            Trigger(player, Pickup(world, 1, counters[i]));
            Assert.Equal(streaks[i], player.MangoStreak);
        }

        // A skipped pickup that is not taken in time restarts the streak at 1.
        Trigger(player, Pickup(world, 1, 11));
        // A hundred ticks at the world speed give the skipped counter 10 time to pass without
        // being taken.
        for (int frame = 0; frame < 100; frame++)
        {
            player.Tick(0, 0, world.speed);
        }
        Assert.Equal(1, player.MangoStreak);

        // Only a missed mango breaks the streak, not a missed shield.
        player.MissedPickup(Pickup(world, 0, 13));
        Assert.Equal(1, player.MangoStreak);
        player.MissedPickup(Pickup(world, 1, 14));
        Assert.Equal(0, player.MangoStreak);
        // Seven mangoes were triggered (counters 1, 2, 4, 3, 5, 9 and 11); misses do not count.
        Assert.Equal(7, player.MangoCount);
    }

    [Fact]
    public void FromATenStreakAMangoIsWorthThreePoints()
    {
        World world = Started();
        Player player = world.player;
        for (int counter = 1; counter <= 10; counter++)
        {
            Trigger(player, Pickup(world, 1, counter));
        }
        // Ten mangoes in order give 20 points, two each; the eleventh, taken at a streak of ten,
        // adds 3.
        Assert.Equal(20, player.Score);
        Trigger(player, Pickup(world, 1, 11));
        Assert.Equal(23, player.Score);
    }

    [Fact]
    public void ObstaclesCrashUnlessShieldedOrBehindAndWallsAboveTheBufferCrash()
    {
        World world = Started();
        Player player = world.player;
        // One pooled obstacle, moved beside the player for each case.
        GameObject obstacle = world.PoolAllocate(world.blocks[0].obstacles.prefabs[0]).instance;

        // Placed 0.1 beyond obstacleBuffer behind the player, the obstacle does not end the run:
        // Tick still returns true.
        obstacle.transform.position = player.transform.position + new Vector3(-(player.obstacleBuffer + 0.1f), 0, 0);
        Trigger(player, obstacle.GetComponent<Collider>());
        Assert.True(player.Tick(0, 0, world.speed));

        // With a shield picked up, an obstacle at the player's own position does not end the run
        // either.
        Trigger(player, Pickup(world, 0, 1));
        obstacle.transform.position = player.transform.position;
        Trigger(player, obstacle.GetComponent<Collider>());
        Assert.True(player.Tick(0, 0, world.speed));

        // The second Tick argument is compared with cliffBuffer: a value equal to it keeps the run
        // going, 0.1 above it ends the run.
        Assert.True(player.Tick(0, player.cliffBuffer, world.speed));
        Assert.False(player.Tick(0, player.cliffBuffer + 0.1f, world.speed));

        // Reset drops the shield, so the same obstacle now ends the run.
        player.Reset();
        Trigger(player, obstacle.GetComponent<Collider>());
        Assert.False(player.Tick(0, 0, world.speed));
    }

    [Fact]
    public void AJumpNeedsMoreFuelThanItCostsAndEmptyFuelEndsTheRun()
    {
        World world = Started();
        Player player = world.player;
        // Fuel starts exactly at jumpCost, so space does not jump: fuel stays unchanged and the
        // player stays at height 0.
        player.initialFuel = player.jumpCost;
        player.Reset();
        Host.Run("key space");
        Assert.Equal(player.jumpCost, player.Fuel);
        Assert.Equal(0f, player.transform.position.y);
        int frames = 0;
        // Ticks until Tick returns false; the 600 cap keeps the loop finite, and the draining fuel
        // must end the run within 55 to 60 ticks.
        while (frames < 600 && player.Tick(0, 0, world.speed))
        {
            frames++;
        }
        Assert.InRange(frames, 55, 60);
    }
}
