/*
 * Checks the game's local rules without a score server. It covers the order and saving of the
 * high-score table, how achievement progress maps between percent and increments, how achievements
 * sort, and which score, streak and game reports complete achievements. It also covers how local
 * and platform accounts handle names. Fresh.Relaunch is used to check that state survives a new
 * launch.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules under the menu and the game: local scores, achievements, Platform's thresholds, account names.</summary>
public class RulesTests
{
    /// <summary>
    /// Records each completed achievement type in the order Platform reports it, so a test can
    /// compare the whole sequence.
    /// </summary>
    sealed class Handler : IAchievementHandler
    {
        public readonly List<AchievementType> completed = new List<AchievementType>();

        public void AchievementCompleted(Achievement achievement)
        {
            completed.Add(achievement.Type);
        }
    }

    /// <summary>
    /// Installs definitions built with the given increment count, signs in and attaches a new
    /// handler, so the returned handler sees only completions reported after this call.
    /// </summary>
    static Handler SignIn(int increments = 1)
    {
        Platform.SetAchievements(Fresh.Definitions(increments));
        Platform.Authenticate();
        Handler handler = new Handler();
        Platform.SetAchievementHandler(handler);
        return handler;
    }

    static HighScore Score(int score, int time)
    {
        return new HighScore { score = score, time = time };
    }

    [Fact]
    public void AddScorePlacesTheScoreAndKeepsTheTableOrdered()
    {
        Fresh.Start();
        Settings settings = Settings.Instance;
        // AddScore returns the row the score took: 50 goes above 30 at row 0, 40 lands between
        // them at row 1, and a score of 0 gets -1 while the fourth row still reads 0.
        Assert.Equal(0, settings.AddScore(Score(30, 100)));
        Assert.Equal(0, settings.AddScore(Score(50, 101)));
        Assert.Equal(1, settings.AddScore(Score(40, 102)));
        Assert.Equal(-1, settings.AddScore(Score(0, 103)));
        Assert.Equal(new[] { 50, 40, 30, 0 }, System.Array.ConvertAll(settings.HighScores, s => s.score)[..4]);

        // The table is saved: a new launch reads it back.
        Fresh.Relaunch();
        Assert.Equal(40, Settings.Instance.HighScores[1].score);
    }

    [Fact]
    public void CompareOrdersHigherScoresFirstThenNewerFirst()
    {
        // A negative result puts the first argument first: the higher score wins, and on equal
        // scores the larger time comes first.
        Assert.Equal(-1, HighScore.Compare(Score(10, 1), Score(5, 9)));
        Assert.Equal(1, HighScore.Compare(Score(5, 9), Score(10, 1)));
        Assert.Equal(-1, HighScore.Compare(Score(5, 9), Score(5, 1)));
        Assert.Equal(1, HighScore.Compare(Score(5, 1), Score(5, 9)));
        Assert.Equal(0, HighScore.Compare(Score(5, 1), Score(5, 1)));
    }

    [Fact]
    public void ProgressMapsPercentToIncrementsAndCompletedOnesStay()
    {
        Fresh.Start();
        AchievementDefinition definition = new AchievementDefinition { increments = 5 };
        Achievement a = new Achievement(AchievementType.MangoTotalA, "05", definition);
        // With 5 increments, 50 percent is kept as 2 whole ones: adding 2 reaches 4 of 5, which
        // reads 80 rather than 90.
        Assert.True(a.SetProgress(AccountType.Local, 50, true));
        Assert.Equal(50, a.PercentCompleted);
        Assert.False(a.IsCompleted);
        Assert.False(a.IncrementProgress(AccountType.Local, 2, true));
        Assert.Equal(80, a.PercentCompleted);
        // Adding 9 overshoots and caps at 100 percent, completing it; later increments or a reset
        // to 0 return false and leave it completed.
        Assert.True(a.IncrementProgress(AccountType.Local, 9, true));
        Assert.Equal(100, a.PercentCompleted);
        Assert.False(a.IncrementProgress(AccountType.Local, 1, true));
        Assert.False(a.SetProgress(AccountType.Local, 0, true));
        Assert.True(a.IsCompleted);
    }

    [Fact]
    public void LoadLocalClampsStoredProgress()
    {
        Fresh.Start();
        PlayerPrefs.SetInt("localAProgress03", 7);
        PlayerPrefs.SetInt("localAProgress04", -2);
        Achievement over = new Achievement(AchievementType.PointsB, "03", new AchievementDefinition { increments = 5 });
        Achievement under = new Achievement(AchievementType.PointsC, "04", new AchievementDefinition { increments = 5 });
        // Stored increments are clamped to the range 0 to 5: 7 loads as completed at 100 percent,
        // -2 as 0.
        over.LoadLocal();
        under.LoadLocal();
        Assert.Equal(100, over.PercentCompleted);
        Assert.True(over.IsCompleted);
        Assert.Equal(0, under.PercentCompleted);
    }

    [Fact]
    public void CompareListsIncompleteByPercentThenIdBeforeCompletedNewestFirst()
    {
        Fresh.Start();
        AchievementDefinition two = new AchievementDefinition { increments = 2 };
        Achievement half = new Achievement(AchievementType.PointsA, "02", two);
        Achievement none = new Achievement(AchievementType.FirstMango, "00", two);
        Achievement noneToo = new Achievement(AchievementType.FirstShield, "01", two);
        Achievement older = new Achievement(AchievementType.PointsB, "03", two);
        Achievement newer = new Achievement(AchievementType.PointsC, "04", two);
        // Half stands at 50 percent, none and noneToo at 0, while older and newer load 2 of 2
        // increments with update stamps 1000 and 2000.
        half.SetProgress(AccountType.Local, 50, false);
        PlayerPrefs.SetInt("localAProgress03", 2);
        PlayerPrefs.SetInt("localAUpdate03", 1000);
        PlayerPrefs.SetInt("localAProgress04", 2);
        PlayerPrefs.SetInt("localAUpdate04", 2000);
        older.LoadLocal();
        newer.LoadLocal();

        Achievement[] list = { older, noneToo, newer, half, none };
        System.Array.Sort(list, Achievement.Compare);
        // Incomplete ones come first by higher percent, with ties broken by id 00 before 01, then
        // completed ones with the larger stamp first.
        Assert.Equal(new[] { half, none, noneToo, newer, older }, list);
    }

    [Fact]
    public void ScoreThresholdsCompleteAchievementsAndReachTheHandler()
    {
        Fresh.Start();
        Handler handler = SignIn();
        // Going from 98 to 99 completes nothing; 99 to 100 completes three at once, each needing a
        // single increment here.
        Platform.ReportScore(98, 99);
        Assert.Empty(handler.completed);
        Platform.ReportScore(99, 100);
        Assert.Equal(new[] { AchievementType.GameTotalB, AchievementType.GameTotalC, AchievementType.PointsA }, handler.completed);
        handler.completed.Clear();
        Platform.ReportScore(199, 201);
        // The repeated 499 to 500 report adds nothing, since PointsC is already completed.
        Platform.ReportScore(499, 500);
        Platform.ReportScore(499, 500);
        Assert.Equal(new[] { AchievementType.PointsB, AchievementType.PointsC }, handler.completed);
    }

    [Fact]
    public void StreakThresholdsCompleteTheirAchievementOnce()
    {
        Fresh.Start();
        Handler handler = SignIn();
        // Four mango reports complete three achievements and three shield reports complete two,
        // each only once.
        Platform.ReportMangoStreak(8, 9);
        Platform.ReportMangoStreak(9, 11);
        Platform.ReportMangoStreak(24, 25);
        Platform.ReportMangoStreak(48, 50);
        Platform.ReportShieldStreak(14.9f, 14.99f);
        Platform.ReportShieldStreak(14.99f, 15.01f);
        Platform.ReportShieldStreak(44.99f, 45.01f);
        Assert.Equal(new[]
        {
            AchievementType.MangoStreakA, AchievementType.MangoStreakB, AchievementType.MangoStreakC,
            AchievementType.ShieldStreakA, AchievementType.ShieldStreakB
        }, handler.completed);
    }

    [Fact]
    public void GameResultsAddMangoesUntilTheTotalIsReachedAndAreSaved()
    {
        Fresh.Start();
        Handler handler = SignIn(10);
        // With ten increments, one game completes GameTotalA, and 6 then 4 mangoes add up to the
        // 10 that complete all three mango totals.
        Platform.ReportGame(6, default(HighScore), false);
        Assert.Equal(new[] { AchievementType.GameTotalA }, handler.completed);
        handler.completed.Clear();
        Platform.ReportGame(4, default(HighScore), false);
        Assert.Equal(new[] { AchievementType.MangoTotalA, AchievementType.MangoTotalB, AchievementType.MangoTotalC }, handler.completed);

        // Saved locally: a new launch loads them completed.
        Fresh.Relaunch();
        SignIn(10);
        Assert.True(Platform.AchievementsCopy()[(int)AchievementType.MangoTotalA].IsCompleted);
        // No report follows the relaunch, so this progress comes back from the local save.
        Assert.Equal(0, Platform.AchievementsCopy()[(int)AchievementType.GameTotalB].PercentCompleted);
    }

    [Fact]
    public void LocalNamesAreCutToTwentyFourAndAnEmptyOneIsAnonymous()
    {
        Fresh.Start();
        Account account = new Account(AccountType.Local);
        Assert.False(account.HasName);
        // Until a name is set, HasName is false and Name falls back to Anonymous; an empty name is
        // stored as Anonymous.
        Assert.Equal("Anonymous", account.Name);
        Assert.Equal("Anonymous", account.SetName(""));
        Assert.True(account.HasName);
        account.SetName(new string('x', 30));
        Fresh.Relaunch();
        Account again = new Account(AccountType.Local);
        Assert.True(again.HasName);
        // The 30-character name is saved cut to 24, and the ID, prefixed lcl., is the same after
        // the relaunch.
        Assert.Equal(24, again.Name.Length);
        Assert.Equal(account.ID, again.ID);
        Assert.StartsWith("lcl.", again.ID);
    }

    [Fact]
    public void OtherAccountsWaitForSignInAndKeepTheirName()
    {
        Fresh.Start();
        Account account = new Account(AccountType.GameCenter);
        Assert.False(account.Authenticated);
        Assert.False(account.Editable);
        // A Game Center account is not editable, so SetName returns an empty string, and SetUser
        // alone does not authenticate it.
        Assert.Equal("", account.SetName("Bob"));
        account.SetUser(Social.localUser);
        Assert.False(account.Authenticated);
    }
}
