/*
 * Runs the game's online score board against a local ScoreServer. Each test instance starts a
 * server on a free loopback port and redirects the game's score host to it through
 * UNITY_URL_REWRITE. The tests then seed the board by posting signed records directly and drive
 * the menus through Host.Run. Post signs each record with a SHA-256 checksum over the id, name,
 * score and the secret the server was built with. Dispose stops the server and clears the
 * redirect.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using ScoreboardStandIn;
using Xunit;

/// <summary>The online scores against the scores server stand-in on a free loopback port.</summary>
public class OnlineTests : IDisposable
{
    const string Secret = "SCORE_SECRET_PLACEHOLDER";

    readonly HttpClient _client = new HttpClient();
    readonly ScoreServer _server;
    readonly string _address;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own port, server and
    /// redirect.
    /// </summary>
    public OnlineTests()
    {
        int port = ScoreServer.FreePort();
        _address = "http://127.0.0.1:" + port;
        _server = new ScoreServer(port, Secret);
        _server.Start();
        Point(_address);
    }

    public void Dispose()
    {
        _server.Dispose();
        Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", null);
    }

    static void Point(string address)
    {
        // Maps the public score host to the given address; calling it again, as the refused-post
        // test does, moves the game to another server.
        Environment.SetEnvironmentVariable("UNITY_URL_REWRITE", "https://www.scores.example=" + address);
    }

    static string Checksum(string key)
    {
        // Uppercase hex of the SHA-256 of the UTF-8 key; for id other, name Bob and score 20 the
        // key is other.Bob.20. followed by the secret.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
    }

    void Post(string id, string name, int score)
    {
        string body = "{\"id\":\"" + id + "\",\"name\":\"" + name + "\",\"score\":" + score + ",\"checksum\":\"" + Checksum(id + "." + name + "." + score + "." + Secret) + "\"}";
        // Blocks on the request and throws on a non-success status, so a rejected seed record
        // fails the test at once.
        _client.PostAsync(_address + "/api/v1/record", new StringContent(body)).Result.EnsureSuccessStatusCode();
    }

    string Page(int page, string id)
    {
        return _client.GetStringAsync(_address + "/api/v1/scores/" + page + "/" + id).Result;
    }

    [Fact]
    public void GlobalShowsRanksAndNamesMarksOwnEntriesAndScrollsByPages()
    {
        Fresh.Start();
        Host.LaunchNamed("Alice");
        // Player1 to Player11 score 10 to 110 and Alice 55, so Alice ranks 7th, Player2 11th and
        // Player1 12th; the first page stops before rank 11.
        for (int i = 1; i <= 11; i++)
        {
            Post("other", "Player" + i, i * 10);
        }
        Post(Platform.CurrentAccount().ID, "Alice", 55);

        string first = Host.Run("click Scores", "click Global", "show");
        // The trailing newline keeps Rank: 1 from matching Rank: 11 or 12, and Alice's own entry
        // is marked bold.
        Assert.Contains("Rank: 1\n", first);
        Assert.Contains("Heading: Player11\n", first);
        Assert.Contains("Heading: Alice (bold)", first);
        Assert.DoesNotContain("Rank: 11", first);

        string second = Host.Run("click ScrollDown", "show");
        Assert.Contains("Rank: 11\n", second);
        Assert.Contains("Heading: Player2\n", second);
        Assert.Contains("Rank: 12\n", second);
        Assert.Contains("ScrollDown (button, not interactable)", second);

        Assert.Contains("Heading: Player11\n", Host.Run("click ScrollUp", "show"));
    }

    [Fact]
    public void WithTheServerStoppedGlobalShowsTheFailureNotice()
    {
        Fresh.Start();
        Host.LaunchNamed();
        // Stopped after launch, so the Global request meets a dead server and the spinner must
        // give way to the notice.
        _server.Stop();
        string shown = Host.Run("click Scores", "click Global", "show");
        Assert.Contains("LoadingFailed", shown);
        Assert.DoesNotContain("LoadingSpinner", shown);
    }

    [Fact]
    public void ResetClearsTheLocalAndTheOnlineScoresOfThisAccountOnly()
    {
        Fresh.Start();
        Host.LaunchNamed("Alice");
        string id = Platform.CurrentAccount().ID;
        Post(id, "Alice", 30);
        Post("other", "Bob", 20);
        Settings.Instance.AddScore(new HighScore("Alice", 30));

        Host.Run("click Scores", "click ResetScores");
        Assert.DoesNotContain("Alice", Page(0, id));
        Assert.Contains("Bob", Page(0, id));
        Assert.Equal(0, Settings.Instance.HighScores[0].score);

        // Turning sharing off asks, and Yes removes the online scores again.
        Post(id, "Alice", 40);
        Host.Run("click Back", "click Settings", "toggle Sharing", "toggle Sharing", "click ResetYes");
        Assert.DoesNotContain("Alice", Page(0, id));
    }

    [Fact]
    public void AFinishedRunPostsItsScoreAndGameOverGlobalShowsItsPage()
    {
        Play.Run(share: true);
        // Twelve others at 5 to 60 leave ten scores above the run's 10, so its record lands on
        // page 1, the second page.
        for (int i = 1; i <= 12; i++)
        {
            Post("other", "Player" + i, i * 5);
        }
        Host.Run("wait 5");
        Assert.Contains("\"score\":10", Page(1, "other"));

        string shown = Host.Run("click HighScores", "click Global", "show");
        Assert.Contains("Rank: 11 (bold)", shown);
        Assert.Contains("Heading: Alice (bold)", shown);
        Assert.Contains("Score: 10 (bold)", shown);
    }

    [Fact]
    public void ARefusedPostShowsTheFailureNotice()
    {
        int port = ScoreServer.FreePort();
        using ScoreServer other = new ScoreServer(port, "another secret");
        other.Start();
        Point("http://127.0.0.1:" + port);
        Play.Run(share: true);
        string shown = Host.Run("wait 5", "click HighScores", "click Global", "show");
        Assert.Contains("LoadingFailed", shown);
        Assert.DoesNotContain("Alice", shown);
    }
}
