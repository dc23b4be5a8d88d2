/*
 * Checks the menu's popups, settings, score and achievement pages and links, mostly in this
 * process. Fresh.Start gives each test its own prefs file and cleared singletons; values are
 * seeded through Settings or PlayerPrefs; and Host.Launch or LaunchNamed rebuilds the menu on that
 * file, so a later launch reads what an earlier one saved. One test runs the host as a separate
 * dotnet process to check the start command through its standard input and output. Score builds a
 * HighScore with only its score and time set.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Each menu job through the Menu scene that the host builds, driven by its commands.</summary>
public class MenuTests
{
    static HighScore Score(int score, int time)
    {
        return new HighScore { score = score, time = time };
    }

    [Fact]
    public void TheStartCommandAsksForANameAndShowsItInTheHeader()
    {
        string prefs = Fresh.Start();
        string host = typeof(Program).Assembly.Location;
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + host + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        // The child process gets the fresh prefs file through the environment, so it starts with
        // no name saved.
        start.Environment["UNITY_PREFS_FILE"] = prefs;
        using Process process = Process.Start(start);
        process.StandardInput.Write("show\ntype NameInput Alice\nclick NameOk\nclick Settings\nshow\n");
        // Closing standard input ends the command stream, so the host reaches the end of its input
        // and exits.
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        string errors = process.StandardError.ReadToEnd();
        process.WaitForExit();

        Assert.DoesNotContain("Exception", errors);
        // The last "Canvas" in the output splits the two show prints: the popup appears before it
        // and not after, where the header shows the typed name.
        int second = output.LastIndexOf("Canvas", StringComparison.Ordinal);
        Assert.Contains("NamePopup", output.Substring(0, second));
        Assert.DoesNotContain("NamePopup", output.Substring(second));
        Assert.Contains("HeaderName: Alice", output.Substring(second));
    }

    [Fact]
    public void AnEmptyNameBecomesAnonymousAndNoPopupFollows()
    {
        Fresh.Start();
        Host.Launch();
        Host.Run("type NameInput", "click NameOk");
        // An empty name is saved as Anonymous.
        Assert.Equal("Anonymous", Platform.CurrentAccount().Name);
        Assert.Contains("HeaderName: Anonymous", Host.Run("click Settings", "show"));

        Host.Launch();
        string shown = Host.Run("show");
        // A later launch asks neither for a name nor for sharing.
        Assert.DoesNotContain("NamePopup", shown);
        Assert.DoesNotContain("SharePopup", shown);
    }

    [Fact]
    public void ALaterStartWithANameAndNoSharingAnswerAsksToShare()
    {
        Fresh.Start();
        PlayerPrefs.SetString("localName", "Bob");
        PlayerPrefs.Save();
        Host.Launch();
        // A saved name without a sharing answer brings up the share popup.
        Assert.Contains("SharePopup", Host.Run("show"));
        Host.Run("click ShareYes");

        Host.Launch();
        string shown = Host.Run("click Settings", "show");
        Assert.DoesNotContain("SharePopup", shown);
        // After ShareYes the next launch has no popup and sharing is on.
        Assert.Contains("Sharing [on]", shown);
    }

    [Fact]
    public void ThePromoNeedsTheTutorialAndThreeScoresOfFiftyAndAnyAnswerEndsIt()
    {
        Fresh.Start();
        Settings.Instance.AddScore(Score(70, 3));
        Settings.Instance.AddScore(Score(60, 2));
        // Only two of these scores reach 50, and the tutorial is at step 1: no promo.
        Settings.Instance.AddScore(Score(40, 1));
        Settings.Instance.TutorialStep = 1;
        Settings.Instance.Save();
        Host.LaunchNamed();
        Assert.DoesNotContain("PromoPopup", Host.Run("show"));

        // A fourth score of 50 makes three scores of at least 50, but tutorial step 0 still gives
        // no promo.
        Settings.Instance.AddScore(Score(50, 4));
        Settings.Instance.TutorialStep = 0;
        Settings.Instance.Save();
        Host.Launch();
        Assert.DoesNotContain("PromoPopup", Host.Run("show"));

        Settings.Instance.TutorialStep = 2;
        Settings.Instance.Save();
        Host.Launch();
        // With step 2 the promo shows; one PromoLater answer keeps it away on later launches.
        Assert.Contains("PromoPopup", Host.Run("show"));
        Host.Run("click PromoLater");
        Host.Launch();
        Assert.DoesNotContain("PromoPopup", Host.Run("show"));
    }

    [Fact]
    public void SettingsAreKeptAcrossStartsAndResetRestoresTheDefaults()
    {
        Fresh.Start();
        Host.LaunchNamed();
        Host.Run("click Settings", "select Quality 0", "select Sound 1", "toggle FullScreen", "toggle Sharing",
            "type DisplayName Carol", "click BaseColor", "click Color7", "click HighlightColor", "click Color9");

        Host.Launch();
        string kept = Host.Run("click Settings", "show");
        // Every changed setting reads back after relaunch, the colors as the chosen indexes 7 and
        // 9.
        Assert.Contains("Quality = 0", kept);
        Assert.Contains("Sound = 1", kept);
        Assert.Contains("FullScreen [off]", kept);
        Assert.Contains("Sharing [on]", kept);
        Assert.Contains("DisplayName <Carol>", kept);
        Assert.Contains("HeaderName: Carol", kept);
        Assert.Equal(7, Settings.Instance.ColorBase);
        Assert.Equal(9, Settings.Instance.ColorHighlight);

        Host.Run("click Reset");
        Host.Launch();
        string reset = Host.Run("click Settings", "show");
        // After Reset and a relaunch the defaults are back: quality 1, sound 2, full screen on,
        // sharing off and colors 3 and 4.
        Assert.Contains("Quality = 1", reset);
        Assert.Contains("Sound = 2", reset);
        Assert.Contains("FullScreen [on]", reset);
        Assert.Contains("Sharing [off]", reset);
        Assert.Equal(3, Settings.Instance.ColorBase);
        Assert.Equal(4, Settings.Instance.ColorHighlight);
    }

    [Fact]
    public void TurningSharingOffOpensTheResetPopup()
    {
        Fresh.Start();
        Host.LaunchNamed();
        Host.Run("click Settings", "toggle Sharing");
        // The first toggle turns sharing on without a popup; the second, turning it off, opens the
        // reset popup, and ResetNo leaves sharing off.
        Assert.DoesNotContain("ResetPopup", Host.Run("show"));
        Assert.Contains("ResetPopup", Host.Run("toggle Sharing", "show"));
        Assert.DoesNotContain("ResetPopup", Host.Run("click ResetNo", "show"));
        Assert.False(Settings.Instance.ShareScores);
    }

    [Fact]
    public void LocalScoresMarkTheTopThreeAndResetClearsThem()
    {
        Fresh.Start();
        foreach (int score in new[] { 10, 20, 30, 40 })
        {
            Settings.Instance.AddScore(Score(score, score));
        }
        Host.LaunchNamed();
        string shown = Host.Run("click Scores", "show");
        // Of four scores, 40 and 20 are bold and 10 is not, and 40 is listed before 30, highest
        // first.
        Assert.Contains("Score: 40 (bold)", shown);
        Assert.Contains("Score: 20 (bold)", shown);
        Assert.Contains("Score: 10\n", shown);
        Assert.True(shown.IndexOf("Score: 40", StringComparison.Ordinal) < shown.IndexOf("Score: 30", StringComparison.Ordinal));

        Assert.DoesNotContain("Score: 40", Host.Run("click ResetScores", "show"));
        Host.Launch();
        // After ResetScores and a relaunch, every stored score reads 0.
        Assert.All(Settings.Instance.HighScores, s => Assert.Equal(0, s.score));
    }

    [Fact]
    public void AchievementsAreListedByProgressWithDatesAndResetClearsThem()
    {
        Fresh.Start();
        PlayerPrefs.SetInt("localAProgress05", 20);
        PlayerPrefs.SetInt("localAProgress00", 1);
        // Achievement 05 gets 20 progress, and achievement 00 is completed with a stored Unix
        // time.
        PlayerPrefs.SetInt("localAUpdate00", (int)new DateTimeOffset(2026, 3, 5, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds());
        Host.LaunchNamed();
        string shown = Host.Run("click Achievements", "show");
        int mangoes = shown.IndexOf("Collect 50 mangoes", StringComparison.Ordinal);
        int first = shown.IndexOf("Collect your first mango", StringComparison.Ordinal);
        int shield = shown.IndexOf("first shield", StringComparison.Ordinal);
        // The in-progress mango count comes first, then the first shield, then the unlocked first
        // mango.
        Assert.True(mangoes < shield && shield < first, shown);
        // 20 progress out of the 50 mangoes shows as 40%, and the stored time shows as a date
        // after "Unlocked".
        Assert.Contains("40%", shown);
        Assert.Contains("Unlocked: Mar 5, 2026", shown);

        string reset = Host.Run("click ResetAchievements", "show");
        // ResetAchievements clears both the unlocked date and the progress.
        Assert.DoesNotContain("Unlocked", reset);
        Assert.DoesNotContain("40%", reset);
    }

    [Fact]
    public void CreditsBackLinksAndQuit()
    {
        Fresh.Start();
        Host.LaunchNamed();
        Assert.Contains("CreditsPage", Host.Run("click Credits", "show"));
        string back = Host.Run("click Back", "show");
        Assert.DoesNotContain("CreditsPage", back);
        // Back closes the credits page and shows the Play button again.
        Assert.Contains("Play (button)", back);

        // Each link button prints an open command with its address instead of opening a browser.
        Assert.Contains("open https://www.instagram.com/examplestudio/", Host.Run("click Instagram"));
        Assert.Contains("open https://www.studio.example/", Host.Run("click Web"));
        Host.Run("click Quit");
        // Quit only sets the engine's quit request flag, which the test reads.
        Assert.True(Engine.quitRequested);
    }
}
