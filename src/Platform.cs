/*
 * Keeps the game's platform state in static fields and routes achievement progress and score
 * reporting through it. SetAchievements must run first, because the copy, reset and report methods
 * index _Achievements directly by AchievementType. The authentication methods create the shared
 * _Account, whose Type every report passes on to the achievement. Completed achievements go to the
 * IAchievementHandler and accounts go to the IAuthenticationHandler, and a null handler is
 * skipped.
 */
using UnityEngine;

public class Platform
{
	/// <summary>
	/// When true, the achievement list uses elastic scrolling; when false, it uses clamped
	/// scrolling.
	/// </summary>
	public static bool HasTouchInput = false;
	private static Achievement[] _Achievements = null;
	private static IAchievementHandler _AchievementHandler = null;
	private static IAuthenticationHandler _AuthenticationHandler = null;
	private static Account _Account = null;

	public static bool IsDesktopPlatform()
	{
		return true;
	}

	public static bool IsMobilePlatform()
	{
		return false;
	}

	public static bool IsAndroidPlatform()
	{
		return false;
	}

	/// <summary>
	/// Each of the four hardware figures adds 1 or 2 points, for a total of 4 to 8, and 6 or less
	/// gives Medium. For example, 4096 MB memory, 256 MB graphics memory and 8 cores at 3000 MHz
	/// score 2+1+2+2 = 7, which is High.
	/// </summary>
	public static QualityLevel DefaultQuality()
	{
		int memory = SystemInfo.systemMemorySize;
		int graphicsMemory = SystemInfo.graphicsMemorySize;
		int processorCount = SystemInfo.processorCount;
		int processorFrequency = SystemInfo.processorFrequency;

		int score = 0;
		if (memory < 2048)
			score += 1;
		else
			score += 2;
		if (graphicsMemory < 512)
			score += 1;
		else
			score += 2;
		if (processorCount < 4)
			score += 1;
		else
			score += 2;
		if (processorFrequency < 2000)
			score += 1;
		else
			score += 2;

		Debug.Log(string.Format("SCORE={0} [{1} {2} {3} {4}]", score, memory, graphicsMemory, processorCount, processorFrequency));

		if (score <= 6)
			return QualityLevel.Medium;

		return QualityLevel.High;
	}

	public static void SetFullScreen(bool fullscreen)
	{
		if (fullscreen)
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
		else
			Screen.fullScreen = false;
	}

	/// <summary>
	/// Builds the runtime list only once, so the first definition array wins. A length that differs
	/// from AchievementType.Count only logs a warning, and the array is still sized by the
	/// definitions.
	/// </summary>
	public static void SetAchievements(AchievementDefinition[] definitions)
	{
		// Update achievements only once
		if (_Achievements != null)
			return;

		// Sanity check: make sure definition list matches AchievementType
		if (definitions.Length != (int)AchievementType.Count)
			Debug.LogWarning("Mismatch between achievement count and enum");

		// Define our runtime achievement list
		_Achievements = new Achievement[definitions.Length];

		// Entry i gets type i and a two-digit id, so index 7 becomes "07". This keeps
		// _Achievements[(int)type] lined up with the enum.
		for (int i = 0; i < definitions.Length; ++i)
		{
			// Channel profile achievements use '%02d' as the id
			_Achievements[i] = new Achievement((AchievementType)i, i.ToString("D2"), definitions[i]);
		}
	}

	public static void ClearHandlers()
	{
		_AuthenticationHandler = null;
		_AchievementHandler = null;
	}

	public static void SetAuthenticationHandler(IAuthenticationHandler handler)
	{
		_AuthenticationHandler = handler;
	}

	public static void SetAchievementHandler(IAchievementHandler handler)
	{
		_AchievementHandler = handler;
	}

	/// <summary>
	/// Returns a new array so that callers can sort it without disturbing the type-indexed order
	/// kept here.
	/// </summary>
	public static Achievement[] AchievementsCopy()
	{
		Achievement[] output = new Achievement[_Achievements.Length];
		System.Array.Copy(_Achievements, output, _Achievements.Length);

		return output;
	}

	public static Account CurrentAccount()
	{
		return _Account;
	}

	public static AuthenticationResult Authenticate()
	{
		// Always authenticate as local for now
		return AuthenticateLocal();
	}

	/// <summary>
	/// Requires an existing account and a registered authentication handler, and sends the renamed
	/// account to that handler again.
	/// </summary>
	public static void SetDisplayName(string name)
	{
		_Account.SetName(name);
		_AuthenticationHandler.AuthenticationCompleted(_Account);
	}

	public static void ResetAchievements()
	{
		for (int i = 0; i < _Achievements.Length; ++i)
			_Achievements[i].Reset(_Account.Type, true);
	}

	/// <summary>
	/// The handler is notified only when SetProgress returns true.
	/// </summary>
	public static void ReportAchievement(AchievementType type)
	{
		Achievement a = _Achievements[(int)type];

		if (a.SetProgress(_Account.Type, 100, true))
		{
			if (_AchievementHandler != null)
				_AchievementHandler.AchievementCompleted(a);
		}
	}

	public static void ReportAchievementIncrement(AchievementType type, int increment)
	{
		Achievement a = _Achievements[(int)type];

		if (a.IncrementProgress(_Account.Type, increment, true))
		{
			if (_AchievementHandler != null)
				_AchievementHandler.AchievementCompleted(a);
		}
	}

	/// <summary>
	/// Each branch returns, so only the lowest threshold crossed is reported per call: prev 5 and
	/// next 30 report MangoStreakA but not MangoStreakB. ReportShieldStreak and ReportScore follow
	/// the same rule.
	/// </summary>
	public static void ReportMangoStreak(int prev, int next)
	{
		// ( 0..9 => 10, 10..24 => 25, 25..49 => 50 )
		if (prev < 10 && next >= 10)
		{
			ReportAchievement(AchievementType.MangoStreakA);
			return;
		}

		if (prev < 25 && next >= 25)
		{
			ReportAchievement(AchievementType.MangoStreakB);
			return;
		}

		if (prev < 50 && next >= 50)
		{
			ReportAchievement(AchievementType.MangoStreakC);
			return;
		}
	}

	public static void ReportShieldStreak(float prev, float next)
	{
		// ( 0..14 => 15, 15..44 => 45 )
		if (prev < 15f && next >= 15f)
		{
			ReportAchievement(AchievementType.ShieldStreakA);
			return;
		}

		if (prev < 45f && next >= 45f)
		{
			ReportAchievement(AchievementType.ShieldStreakB);
			return;
		}
	}

	/// <summary>
	/// Crossing 100 also adds one to GameTotalB and GameTotalC, so those counters count games that
	/// reached 100 points.
	/// </summary>
	public static void ReportScore(int prev, int next)
	{
		// ( 0..99 => 100, 100..199 => 200, 200..499 => 500 )
		if (prev < 100 && next >= 100)
		{
			ReportAchievementIncrement(AchievementType.GameTotalB, 1);
			ReportAchievementIncrement(AchievementType.GameTotalC, 1);
			ReportAchievement(AchievementType.PointsA);
			return;
		}

		if (prev < 200 && next >= 200)
		{
			ReportAchievement(AchievementType.PointsB);
			return;
		}

		if (prev < 500 && next >= 500)
		{
			ReportAchievement(AchievementType.PointsC);
			return;
		}
	}

	/// <summary>
	/// Every call adds mango_count to the mango totals and reports GameTotalA. A leaderboard score
	/// is posted only when share_scores is set and the account type is PlayStore or GameCenter.
	/// </summary>
	public static void ReportGame(int mango_count, HighScore high_score, bool share_scores)
	{
		// Game result achievements
		ReportAchievementIncrement(AchievementType.MangoTotalA, mango_count);
		ReportAchievementIncrement(AchievementType.MangoTotalB, mango_count);
		ReportAchievementIncrement(AchievementType.MangoTotalC, mango_count);
		ReportAchievement(AchievementType.GameTotalA);

		if (!share_scores)
			return;

		if (_Account.Type == AccountType.PlayStore)
			Social.ReportScore(high_score.score, "PLAY_LEADERBOARD_ID_PLACEHOLDER", CallbackLeaderboard);
		else if (_Account.Type == AccountType.GameCenter)
			Social.ReportScore(high_score.score, "sellario.highscores", CallbackLeaderboard);
	}

	// Internal
	static void OnAuthenticate(bool success)
	{
		Debug.Log("Authentication for social user result = <" + success.ToString() + ">");

		// On success, the social user is attached, its achievements load later through
		// OnLoadAchievements, and the handler is told. On failure, the account is dropped so that
		// AuthenticateLocal builds a fresh local one, and its result is discarded here.
		if (success)
		{
			_Account.SetUser(Social.localUser);
			Social.LoadAchievements(OnLoadAchievements);

			// Propagate
			if (_AuthenticationHandler != null)
				_AuthenticationHandler.AuthenticationCompleted(_Account);
		}
		else
		{
			Debug.Log("Failed to authenticate, switching to local user");

			_Account = null;
			AuthenticateLocal();
		}
	}

	static void OnLoadAchievements(UnityEngine.SocialPlatforms.IAchievement[] achievements)
	{
		for (int i = 0; i < achievements.Length; ++i)
		{
			UnityEngine.SocialPlatforms.IAchievement a = achievements[i];

			// Find and set achievement
			bool found = false;
			// Searches linearly by id; the first match takes the social state, and an id with no
			// match only logs a warning.
			for (int j = 0; j < _Achievements.Length; ++j)
			{
				if (_Achievements[j].MatchesID(a.id))
				{
					_Achievements[j].LoadSocial(_Account.Type, a);
					found = true;
					break;
				}
			}

			if (!found)
				Debug.LogWarning("No achievement <" + a.id + "> in list.");
		}
	}

	static void CallbackLeaderboard(bool success)
	{
		Debug.Log("Updated platform leaderboard with result  = <" + success.ToString() + ">");
	}

	/// <summary>
	/// Notifies the handler before the local achievements load. A missing name takes priority over
	/// missing score-sharing consent in the returned result.
	/// </summary>
	static AuthenticationResult AuthenticateLocal()
	{
		// Create new account if necesary
		if (_Account == null)
			_Account = new Account(AccountType.Local);

		if (_AuthenticationHandler != null)
			_AuthenticationHandler.AuthenticationCompleted(_Account);

		// Load local achievements
		for (int i = 0; i < _Achievements.Length; ++i)
			_Achievements[i].LoadLocal();

		// Flag for if local user needs attention
		AuthenticationResult result = AuthenticationResult.Complete;

		if (!_Account.HasName)
			result = AuthenticationResult.Name;
		else if (!Settings.Instance.ShareScoresConsent)
			result = AuthenticationResult.ScoreSharing;

		Debug.Log("Authentication for local user result = <true>");

		// Completed local auth
		return result;
	}

	static AuthenticationResult AuthenticatePlayGames()
	{
		if (_Account == null)
			_Account = new Account(AccountType.PlayStore);

		Debug.LogWarning("Attempted Play Games auth on non-Android device");

		if (!Settings.Instance.ShareScoresConsent)
			return AuthenticationResult.ScoreSharing;

		return AuthenticationResult.Complete;
	}

	static AuthenticationResult AuthenticateGameCenter()
	{
		// Create new account if necesary (already authed)
		if (_Account == null)
			_Account = new Account(AccountType.GameCenter);

		// An unauthenticated account starts the sign-in, and its outcome arrives later in
		// OnAuthenticate. The return value reflects only consent, not that outcome.
		if (!_Account.Authenticated)
		{
			Debug.Log("Attempting authentication with Game Center user");

			// Game center authentication is handled internally by the service
			Social.localUser.Authenticate(OnAuthenticate);
		}
		else
		{
			if (_AuthenticationHandler != null)
				_AuthenticationHandler.AuthenticationCompleted(_Account);
		}

		if (!Settings.Instance.ShareScoresConsent)
			return AuthenticationResult.ScoreSharing;

		return AuthenticationResult.Complete;
	}
}
