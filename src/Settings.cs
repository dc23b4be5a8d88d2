/*
 * Keeps player preferences, a ten-entry high-score table and session flags in one lazily created
 * instance, loaded from PlayerPrefs the first time Instance is read. Most property setters change
 * only memory; RenderQuality and FullScreen also apply their value to Unity at once. Nothing
 * reaches disk until Save, which AddScore, ResetScores and Reset call themselves. Scores are
 * stored per slot under the keys scoreValue0..scoreValue9 and scoreTime0..scoreTime9.
 */
using System;
using UnityEngine;

public class Settings
{
	/// <summary>
	/// Palette of 20 colors indexed by ColorBase and ColorHighlight. Load replaces any stored index
	/// outside 0..19 with the default.
	/// </summary>
	public static Color[] ColorChoices =
	{
		new Color(1.00f, 0.00f, 0.42f),
		new Color(1.00f, 0.00f, 0.19f),
		new Color(1.00f, 0.26f, 0.00f),
		new Color(1.00f, 0.53f, 0.00f),
		new Color(1.00f, 0.77f, 0.00f),
		new Color(0.95f, 1.00f, 0.00f),
		new Color(0.79f, 1.00f, 0.00f),
		new Color(0.65f, 1.00f, 0.00f),
		new Color(0.15f, 1.00f, 0.00f),
		new Color(0.00f, 1.00f, 0.52f),
		new Color(0.00f, 0.98f, 1.00f),
		new Color(0.00f, 0.69f, 1.00f),
		new Color(0.36f, 0.45f, 1.00f),
		new Color(0.70f, 0.35f, 1.00f),
		new Color(0.85f, 0.26f, 1.00f),
		new Color(0.79f, 0.57f, 0.32f),
		new Color(0.45f, 0.32f, 0.15f),
		new Color(0.82f, 0.80f, 0.77f),
		new Color(0.42f, 0.40f, 0.37f),
		new Color(0.12f, 0.10f, 0.07f)
	};
	
	// GameSave fields
	private QualityLevel _renderQuality;
	private HighScore[] _scores;
	private int _colorBase;
	private int _colorHighlight;
	private bool _fullScreen;

	// Session fields
	private bool _shareScores;
	private bool _shareScoresConsent;
	private bool _nutsPromo;

	// Configuration
	private bool _autoQuality;

	// Sound configuration
	private SoundLevel _sound;

	// Tutorial
	private int _tutorial;

	// Color choice configuration
	private static string _ColorBaseKey = "colorBase";
	private static string _ColorHighlightKey = "colorHighlight";
	private static string _FullScreenKey = "fullScreen";
	private static string _AutoQualityKey = "autoQuality";
	
	// Quality
	private static string _RenderQualityKey = "renderQuality";

	// Scores
	private static string _ScoreValueKeyFormat = "scoreValue{0}";
	private static string _ScoreTimeKeyFormat = "scoreTime{0}";

	// Session
	private static string _ShareScoresKey = "shareScores";
	private static string _ShareScoresConsentKey = "shareScoresConsent";
	private static string _NutsPromoKey = "nutsPromo";

	// Sound configuration
	private static string _SoundKey = "soundLevel";

	// Tutorial
	private static string _TutorialKey = "tutorial";
	
	// Configuration
	private static int _DefaultColorBase = 3;
	private static int _DefaultColorHighlight = 4;
	private static int _MaxScores = 10;

	// Per session
	public int TutorialStep
	{
		set { _tutorial = value; }
		get { return _tutorial; }
	}
	public bool NutsPromo
	{
		get { return _nutsPromo; }
		set { _nutsPromo = value; }
	}

	// Saved settings
	public QualityLevel RenderQuality { get { return _renderQuality; }  set { _renderQuality = value; QualitySettings.SetQualityLevel((int)value); } }
	public SoundLevel Sound { get { return _sound; } set { _sound = value; } }
	public bool ShareScores { get { return _shareScores; } set { _shareScores = value; } }
	/// <summary>
	/// Applies the value through Platform.SetFullScreen immediately, but leaves saving to Save.
	/// </summary>
	public bool FullScreen { get { return _fullScreen; } set { _fullScreen = value; Platform.SetFullScreen(value); } }
	public bool ShareScoresConsent { get { return _shareScoresConsent; } set { _shareScoresConsent = value; } }
	public HighScore[] HighScores { get { return _scores; } }
	public int ColorBase { get { return _colorBase; } set { _colorBase = value; } }
	public int ColorHighlight { get { return _colorHighlight; } set { _colorHighlight = value; } }

	// Singleton access
	private static Settings _Instance = null;
	/// <summary>
	/// The first read creates and loads the instance, so it touches PlayerPrefs and applies the
	/// full-screen and quality settings.
	/// </summary>
	public static Settings Instance
	{
		get
		{
			if (_Instance == null)
			{
				_Instance = new Settings();
				_Instance.Load();
			}

			return _Instance;
		}
	}

	/// <summary>
	/// True only if the promo has not been shown, the tutorial step is non-zero, and each of the
	/// first three table slots holds 50 or more.
	/// </summary>
	public bool ShowNutsPromo()
	{
		// If the promotion has already displayed, skip
		if (_nutsPromo)
			return false;

		// Check if we've finished the tutorial
		if (_tutorial == 0)
			return false;

		// Check the top three high scores to be high enough
		for (int i = 0; i < 3; ++i)
		{
			if (_scores[i].score < 50)
				return false;
		}

		return true;
	}

	// Game configuration
	public int AddScore(HighScore score)
	{
		// Update high scores
		int place = -1;
		// The scan stops at the first stored score that the new one beats; if the table is ordered
		// highest first, that index is the new rank. The last slot is then overwritten with the
		// new score and time, and the sort moves it into place. A score that beats none returns -1
		// and leaves the table unchanged.
		for (int i = 0; i < _MaxScores; ++i)
		{
			if (score.score > _scores[i].score)
			{
				_scores[_MaxScores - 1].score = score.score;
				_scores[_MaxScores - 1].time = score.time;
				place = i;
				break;
			}
		}

		// Re-order high scores
		Array.Sort(_scores, HighScore.Compare);

		// Save
		Save();

		// Return newly inserted place
		return place;
	}

	public void ResetScores()
	{
		for (int i = 0; i < _MaxScores; ++i)
		{
			_scores[i].score = 0;
			_scores[i].time = 0;
		}

		Save();
	}

	/// <summary>
	/// Writes every field, including the session flags, and then flushes with PlayerPrefs.Save.
	/// </summary>
	public void Save()
	{
		// Client settings
		PlayerPrefs.SetInt(_ColorBaseKey, _colorBase);
		PlayerPrefs.SetInt(_ColorHighlightKey, _colorHighlight);
		PlayerPrefs.SetInt(_FullScreenKey, _fullScreen ? 1 : 0);
		PlayerPrefs.SetInt(_AutoQualityKey, _autoQuality ? 1 : 0);
		PlayerPrefs.SetInt(_RenderQualityKey, (int)_renderQuality);
		PlayerPrefs.SetInt(_ShareScoresKey, _shareScores ? 1 : 0);
		PlayerPrefs.SetInt(_ShareScoresConsentKey, _shareScoresConsent ? 1 : 0);
		PlayerPrefs.SetInt(_NutsPromoKey, _nutsPromo ? 1 : 0);
		
		// Sound configuration
		PlayerPrefs.SetInt(_SoundKey, (int)_sound);
		
		// Tutorial
		PlayerPrefs.SetInt(_TutorialKey, _tutorial);

		// Score
		for (int i = 0; i < _MaxScores; ++i)
		{
			PlayerPrefs.SetInt(string.Format(_ScoreValueKeyFormat, i), _scores[i].score);
			PlayerPrefs.SetInt(string.Format(_ScoreTimeKeyFormat, i), _scores[i].time);
		}
		
		// Flush to disk
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Restores the defaults and saves them; share-score consent and the high scores are left as
	/// they are.
	/// </summary>
	public void Reset()
	{
		// Reset defaults
		_colorBase = _DefaultColorBase;
		_colorHighlight = _DefaultColorHighlight;
		_fullScreen = true;
		Platform.SetFullScreen(true);
		_autoQuality = true;
		_renderQuality = Platform.DefaultQuality();
		_shareScores = false;
		_nutsPromo = false;
		_sound = SoundLevel.Full;
		_tutorial = 0;

		// Save values
		Save();
	}

	private void Load()
	{
		_colorBase = PlayerPrefs.GetInt(_ColorBaseKey, _DefaultColorBase);
		if (_colorBase < 0 || _colorBase >= ColorChoices.Length)
			_colorBase = _DefaultColorBase;

		_colorHighlight = PlayerPrefs.GetInt(_ColorHighlightKey, _DefaultColorHighlight);
		if (_colorHighlight < 0 || _colorHighlight >= ColorChoices.Length)
			_colorHighlight = _DefaultColorHighlight;

		_fullScreen = PlayerPrefs.GetInt(_FullScreenKey, 1) > 0;
		Platform.SetFullScreen(_fullScreen);

		// A missing or zero autoQuality key marks the first run. On that run, quality comes from
		// hardware detection and the flag is stored as set. Later loads read the saved level
		// instead, falling back to Unity's current level.
		_autoQuality = PlayerPrefs.GetInt(_AutoQualityKey, 0) > 0;
		if (!_autoQuality)
		{
			_renderQuality = Platform.DefaultQuality();
			_autoQuality = true;

			PlayerPrefs.SetInt(_AutoQualityKey, _autoQuality ? 1 : 0);
			PlayerPrefs.SetInt(_RenderQualityKey, (int)_renderQuality);
			PlayerPrefs.Save();
		}
		else
		{
			_renderQuality = (QualityLevel)PlayerPrefs.GetInt(_RenderQualityKey, QualitySettings.GetQualityLevel());
		}

		_sound = (SoundLevel)PlayerPrefs.GetInt(_SoundKey, (int)SoundLevel.Full);

		_tutorial = PlayerPrefs.GetInt(_TutorialKey, 0);

		_shareScores = PlayerPrefs.GetInt(_ShareScoresKey, 0) > 0;
		_shareScoresConsent = PlayerPrefs.GetInt(_ShareScoresConsentKey, 0) > 0;
		_nutsPromo = PlayerPrefs.GetInt(_NutsPromoKey, 0) > 0;

		// Absent keys read as 0, so a fresh table holds ten zero scores and times.
		_scores = new HighScore[_MaxScores];
		for (int i = 0; i < _MaxScores; ++i)
		{
			_scores[i].score = PlayerPrefs.GetInt(string.Format(_ScoreValueKeyFormat, i), 0);
			_scores[i].time = PlayerPrefs.GetInt(string.Format(_ScoreTimeKeyFormat, i), 0);
		}

		// Applies the loaded level here, because the field was set without going through the
		// RenderQuality setter.
		QualitySettings.SetQualityLevel((int)_renderQuality);
	}
}
