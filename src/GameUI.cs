/*
 * Runs the in-game HUD and the pause and game-over panels for a World set through Configure. Each
 * frame Tick writes score, streak and fuel from the Player and starts or stops two one-shot flash
 * coroutines: the streak flash at ten or more, the fuel flash below lowFuel. Each coroutine clears
 * its own handle when done, so Tick starts it again on a later frame and the flashing repeats. The
 * Show methods switch panel and cursor visibility for play, pause and game over, and ShowResults
 * toggles the game-over panel between result counts and the score list, highlighting the matching
 * tab button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class GameUI : MonoBehaviour
{
    [Header("FPS")]
    public GameObject fpsText;

    [Header("Score")]
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI streakText;
    public Color streakColorBase;
    public Color streakColorFlash;
    public float streakFlashRate;

    [Header("Fuel")]
    public Image fuelBar;
    public Image fuelFrame;
    public int lowFuel;
    public float flashRate;
    public Color flashColor;

    [Header("Panels")]
    public GameObject scoreFrame;
    public GameObject gameOver;
    public ScoreUI gameOverScores;
    public GameObject gameOverResults;
    public GameObject pause;
    public AchievementPopupUI achievementPopup;

    [Header("Game Over")]
    public TextMeshProUGUI mangoCount;
    public TextMeshProUGUI shieldCount;
    public TextMeshProUGUI clockCount;
    public TextMeshProUGUI scoreCount;
    public TextMeshProUGUI tipText;
    public GameObject pauseButton;
    public ButtonUI resultsButton;
    public ButtonUI scoresButton;
    public string[] tips;

    [Header("Sound")]
    public GameObject soundButton;
    public Image soundImage;
    public Sprite[] soundImages;

    // Local state
    private AudioSource _audioSource;
    private Coroutine _fuelFlashCoroutine;
    private Coroutine _streakFlashCoroutine;
    private World _world;
    private Settings _settings;
    /// <summary>
    /// Counts taps on the FPS button; the third tap shows the FPS text, and nothing here resets the
    /// count or hides it again.
    /// </summary>
    private int _fpsTap;
    /// <summary>
    /// Index handed to FillScoresLocal for the finished run; -1 from Awake until ShowOverUI stores
    /// one.
    /// </summary>
    private int _scoreIndex;
    /// <summary>
    /// Last tip shown, kept so the next game over avoids repeating it; -1 at start lets any tip be
    /// picked first.
    /// </summary>
    private int _tipIndex;
    private bool _resultState;

    // Operations
    public void Configure(World world)
    {
        _world = world;
    }

    public void ButtonQuit()
    {
        // Platform handlers are cleared before the scene change, because ShowGameUI registers
        // achievementPopup, which is unloaded with this scene.
        Platform.ClearHandlers();
        SceneManager.LoadScene("Menu");
    }

    public void ButtonRestart()
    {
        _world.Reset();
    }

    public void ButtonResume()
    {
        _world.Resume();
    }

    public void ButtonPause()
    {
        _world.Pause();
    }

    public void ButtonFPS()
    {
        _fpsTap++;
        if (_fpsTap >= 3)
        {
            fpsText.SetActive(true);
        }
    }

    public void ButtonSound()
    {
        // Cycles None, Minimal, Full and back to None, saves, then picks the icon by the level's
        // integer value, so soundImages is indexed in enum order.
        if (_settings.Sound == SoundLevel.None)
        {
            _settings.Sound = SoundLevel.Minimal;
        }
        else if (_settings.Sound == SoundLevel.Minimal)
        {
            _settings.Sound = SoundLevel.Full;
        }
        else if (_settings.Sound == SoundLevel.Full)
        {
            _settings.Sound = SoundLevel.None;
        }
        _settings.Save();
        soundImage.sprite = soundImages[(int)_settings.Sound];
    }

    public void ButtonScoresLocal()
    {
        gameOverScores.FillScoresLocal(_scoreIndex);
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonScoresGlobal()
    {
        gameOverScores.FillScoresGlobal(-1);
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonResults()
    {
        ShowResults(false);
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonHighScores()
    {
        ShowResults(true);
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ShowOverUI(float time, Player player, int score, int index)
    {
        // Random tip
        int tip = Random.Range(0, tips.Length);
        // Picks a tip unlike the previous one when there is more than one; with none
        // Random.Range returns 0 and tips[0] throws.
        while (tip == _tipIndex && tips.Length > 1)
        {
            tip = Random.Range(0, tips.Length);
        }
        _tipIndex = tip;

        // Disable in-game
        scoreFrame.SetActive(false);
        fuelFrame.gameObject.SetActive(false);

        // Show game over
        gameOver.SetActive(true);
        pause.SetActive(false);
        pauseButton.SetActive(false);
        soundButton.SetActive(false);
        tipText.text = string.Format("<b>tip:</b> {0}", tips[tip]);
        mangoCount.text = string.Format("{0}", player.MangoCount);
        shieldCount.text = string.Format("{0}", player.ShieldCount);
        // Elapsed time is truncated to whole seconds, so 12.9 shows as "12s".
        clockCount.text = string.Format("{0}s", (int)time);
        scoreCount.text = string.Format("{0}", score);
        _scoreIndex = index;

        // Always displayed by default
        ShowResults(false);

        // Mouse visible
        Cursor.visible = true;
    }

    public void ShowGameUI()
    {
        // Click 
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }

        // Main panels
        scoreFrame.SetActive(true);
        fuelFrame.gameObject.SetActive(true);
        gameOver.SetActive(false);
        pause.SetActive(false);
        pauseButton.SetActive(true);
        soundButton.SetActive(true);
        soundImage.sprite = soundImages[(int)_settings.Sound];
        Platform.SetAchievementHandler(achievementPopup);

        // Mouse hidden
        Cursor.visible = false;
    }

    public void ShowPauseUI()
    {
        // Click 
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }

        // Main panels
        scoreFrame.SetActive(true);
        fuelFrame.gameObject.SetActive(true);
        gameOver.SetActive(false);
        pause.SetActive(true);
        pauseButton.SetActive(false);
        soundButton.SetActive(false);

        // Mouse visible
        Cursor.visible = true;
    }

    public void Tick(Player player)
    {
        // Update streak 
        scoreText.text = "Score: " + player.Score;
        streakText.text = string.Format("{0} streak", player.MangoStreak);

        // Update fuel bar
        float fraction = player.Fuel / player.maximumFuel;
        fuelBar.fillAmount = fraction;

        // Update local state
        if (player.MangoStreak >= 10)
        {
            if (_streakFlashCoroutine == null)
            {
                _streakFlashCoroutine = StartCoroutine(FlashStreak());
            }
        }
        else if (_streakFlashCoroutine != null)
        {
            StopCoroutine(_streakFlashCoroutine);
            streakText.color = streakColorBase;
            _streakFlashCoroutine = null;
        }
        else
        {
            streakText.color = streakColorBase;
        }

        // Update local state
        if (player.Fuel < lowFuel)
        {
            if (_fuelFlashCoroutine == null)
            {
                _fuelFlashCoroutine = StartCoroutine(FlashFuel());
            }
        }
        else if (_fuelFlashCoroutine != null)
        {
            StopCoroutine(_fuelFlashCoroutine);
            fuelBar.color = Color.white;
            _fuelFlashCoroutine = null;
        }
    }

    // Implementation
    private void ShowResults(bool show_scores)
    {
        // Passing true shows the score list and refills it around _scoreIndex; false shows the
        // result counts. Each tab button is highlighted while its panel is shown, which also makes
        // that button non-interactable.
        _resultState = show_scores;
        gameOverResults.SetActive(!_resultState);
        gameOverScores.gameObject.SetActive(_resultState);
        if (_resultState)
        {
            gameOverScores.FillScoresLocal(_scoreIndex);
        }

        resultsButton.SetHighlighted(!_resultState);
        scoresButton.SetHighlighted(_resultState);
    }

    /// <summary>
    /// One flash cycle: blends base to flash over streakFlashRate seconds, then back again, each
    /// half ending on its exact end color; e.g. with a rate of 0.5 one full pulse takes about a
    /// second.
    /// </summary>
    private IEnumerator FlashStreak()
    {
        float flash = 0f;
        while (true)
        {
            flash += Time.deltaTime;
            if (flash > streakFlashRate)
            {
                streakText.color = streakColorFlash;
                break;
            }

            streakText.color = Color.Lerp(streakColorBase, streakColorFlash, flash / streakFlashRate);
            yield return null;
        }

        flash = 0;
        while (true)
        {
            flash += Time.deltaTime;
            if (flash > streakFlashRate)
            {
                streakText.color = streakColorBase;
                break;
            }

            streakText.color = Color.Lerp(streakColorFlash, streakColorBase, flash / streakFlashRate);
            yield return null;
        }
        // Clearing the handle lets Tick start the next pulse while the streak holds.
        _streakFlashCoroutine = null;
    }

    private IEnumerator FlashFuel()
    {
        float flash = 0f;
        while (true)
        {
            flash += Time.deltaTime;
            if (flash > flashRate)
            {
                fuelBar.color = flashColor;
                break;
            }

            fuelBar.color = Color.Lerp(Color.white, flashColor, flash / flashRate);
            yield return null;
        }

        flash = 0;
        while (true)
        {
            flash += Time.deltaTime;
            if (flash > flashRate)
            {
                fuelBar.color = Color.white;
                break;
            }

            fuelBar.color = Color.Lerp(flashColor, Color.white, flash / flashRate);
            yield return null;
        }
        // Clearing the handle lets Tick start another pulse while fuel stays under lowFuel.
        _fuelFlashCoroutine = null;
    }

    /// <summary>
    /// Sets both index sentinels to -1 and caches the click AudioSource and shared Settings read by
    /// the button handlers.
    /// </summary>
    private void Awake()
    {
        _fuelFlashCoroutine = null;
        _audioSource = GetComponent<AudioSource>();
        _fpsTap = 0;
        _scoreIndex = -1;
        _tipIndex = -1;
        _resultState = false;
        _settings = Settings.Instance;
    }
}
