/*
 * Runs the main menu: page buttons swap the header and show one page at a time, score and account
 * buttons update the shared Settings and save them, and Play or Quit leave the menu. Awake sets
 * the frame-rate target and button layout by platform and caches the AudioSource and Settings.
 * Start registers achievements and this object as authentication handler before calling
 * Platform.Authenticate, then opens a name or score-sharing popup for the result and the promo
 * popup when Settings asks for it. AuthenticationCompleted fills the small header with the account
 * name and platform icon, or "Anonymous" when there is none.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class MainMenuUI : MonoBehaviour, IAuthenticationHandler
{
    [Header("General")]
    public TextMeshProUGUI version;
    public GameObject quitButton;
    public RectTransform commonButtons;
    public Vector2[] commonPositions;
    public AchievementConfig achievementConfig;

    [Header("Headers")]
    public GameObject mainHeader;
    public GameObject smallHeader;
    public TextMeshProUGUI smallHeaderText;
    public TextMeshProUGUI smallHeaderName;
    public Image smallHeaderPlatform;
    /// <summary>
    /// Indexed by the account type's integer value.
    /// </summary>
    public Sprite[] smallHeaderIcons;

    [Header("Pages")]
    public GameObject buttons;
    public SettingsUI settings;
    public ScoreUI scores;
    public AchievementUI achievements;
    public GameObject credits;
    public GameObject socials;

    [Header("Account")]
    public GameObject namePopup;
    public GameObject sharePopup;
    public GameObject resetPopup;
    public GameObject nutsPopup;
    public TMP_InputField nameField;
    public Toggle nameScoreToggle;
    public TextMeshProUGUI shareField;
    public TextMeshProUGUI nutsField;
    public GameObject nutsMobile;
    public GameObject nutsNonMobile;
    /// <summary>
    /// Share text indexed by account type for the score-sharing popup.
    /// </summary>
    public string[] shareDescriptions;
    public string[] nutsDescriptions;

    private AudioSource _audioSource;
    private Settings _settings;

    public void ButtonPlay()
    {
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
        // Platform handlers are cleared before leaving, as this menu registered itself for
        // authentication in Start.
        Platform.ClearHandlers();
        SceneManager.LoadScene("Game");
    }

    public void ButtonSettings()
    {
        // Each page button hides the main header and the button list and shows the small header
        // titled for its page; ButtonBack reverses this.
        mainHeader.SetActive(false);
        smallHeader.SetActive(true);
        smallHeaderText.text = "Settings";

        buttons.SetActive(false);
        scores.gameObject.SetActive(false);
        achievements.gameObject.SetActive(false);
        credits.SetActive(false);
        socials.SetActive(false);
        settings.gameObject.SetActive(true);

        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonScores()
    {
        mainHeader.SetActive(false);
        smallHeader.SetActive(true);
        smallHeaderText.text = "High Scores";
       
        buttons.SetActive(false);
        settings.gameObject.SetActive(false);
        achievements.gameObject.SetActive(false);
        credits.SetActive(false);
        socials.SetActive(false);
        scores.gameObject.SetActive(true);
        // The menu fills local scores with -1, where the game-over screen passes the index of the
        // finished run.
        scores.FillScoresLocal(-1);

        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonAchievements()
    {
        mainHeader.SetActive(false);
        smallHeader.SetActive(true);
        smallHeaderText.text = "Achievements";

        buttons.SetActive(false);
        settings.gameObject.SetActive(false);
        scores.gameObject.SetActive(false);
        credits.SetActive(false);
        socials.SetActive(false);
        achievements.gameObject.SetActive(true);
        achievements.LoadAchievements();

        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonCredits()
    {
        mainHeader.SetActive(false);
        smallHeader.SetActive(true);
        smallHeaderText.text = "Credits";
 
        buttons.SetActive(false);
        settings.gameObject.SetActive(false);
        scores.gameObject.SetActive(false);
        achievements.gameObject.SetActive(false);
        credits.SetActive(true);
        socials.SetActive(false);

        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonInstagram()
    {
        Application.OpenURL("https://www.instagram.com/examplestudio/");
    }

    public void ButtonWeb()
    {
        Application.OpenURL("https://www.studio.example/");
    }

    public void ButtonScoresLocal()
    {
        scores.FillScoresLocal(-1);
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonScoresGlobal()
    {
        scores.FillScoresGlobal(0);
        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    /// <summary>
    /// Local scores are cleared through Settings first; the server reset runs only for an
    /// authenticated account and as a coroutine, so the list refilled below reflects the local
    /// state.
    /// </summary>
    public void ButtonScoresReset()
    {
        _settings.ResetScores();
        Account account = Platform.CurrentAccount();
        if (account.Authenticated)
        {
            StartCoroutine(Scoreboard.ResetScores(account.ID));
        }
        scores.FillScoresLocal(-1);
    }

    /// <summary>
    /// Confirm choice of the reset popup: resets the account's global scores if authenticated, then
    /// closes the popup either way.
    /// </summary>
    public void ButtonScoresResetGlobal()
    {
        Account account = Platform.CurrentAccount();
        if (account.Authenticated)
        {
            StartCoroutine(Scoreboard.ResetScores(account.ID));
        }
        resetPopup.SetActive(false);
    }

    public void ButtonScoresResetNone()
    {
        resetPopup.SetActive(false);
    }

    public void ButtonBack()
    {
        mainHeader.SetActive(true);
        smallHeader.SetActive(false);
        settings.gameObject.SetActive(false);
        scores.gameObject.SetActive(false);
        achievements.gameObject.SetActive(false);
        credits.SetActive(false);
        buttons.SetActive(true);
        socials.SetActive(true);

        if (_settings.Sound == SoundLevel.Full)
        {
            _audioSource.Play();
        }
    }

    public void ButtonQuit()
    {
        Application.Quit();
    }

    public void ButtonShareYes()
    {
        // Both share answers set ShareScoresConsent to true and save; only ShareScores differs
        // between them.
        _settings.ShareScores = true;
        _settings.ShareScoresConsent = true;
        _settings.Save();
        sharePopup.SetActive(false);
    }

    public void ButtonShareNo()
    {
        _settings.ShareScores = false;
        _settings.ShareScoresConsent = true;
        _settings.Save();
        sharePopup.SetActive(false);
    }

    public void ButtonPlayerName()
    {
        // The name popup records sharing from its toggle and counts as consent; the header shows
        // the string SetName returns rather than the raw field text.
        _settings.ShareScores = nameScoreToggle.isOn;
        _settings.ShareScoresConsent = true;
        _settings.Save();
        smallHeaderName.text = Platform.CurrentAccount().SetName(nameField.text);
        namePopup.SetActive(false);
    }

    public void ButtonNutsApp()
    {
        // All three promo answers set NutsPromo and save before closing; only the website choice
        // also opens a page.
        _settings.NutsPromo = true;
        _settings.Save();
        nutsPopup.SetActive(false);
    }

    public void ButtonNutsWebsite()
    {
        _settings.NutsPromo = true;
        _settings.Save();
        nutsPopup.SetActive(false);
        Application.OpenURL("https://www.promo.example/");
    }

    public void ButtonNutsLater()
    {
        _settings.NutsPromo = true;
        _settings.Save();
        nutsPopup.SetActive(false);
    }

    public void AuthenticationCompleted(Account account)
    {
        // A null and an unauthenticated account both fall back to Anonymous with no platform icon.
        if (account != null && account.Authenticated)
        {
            smallHeaderName.text = account.Name;
            smallHeaderPlatform.sprite = smallHeaderIcons[(int)account.Type];
        }
        else
        {
            smallHeaderName.text = "Anonymous";
            smallHeaderPlatform.sprite = null;
        }
    }

    private void Update()
    {
        // Any touch seen on the menu sets Platform.HasTouchInput; nothing here sets it back to
        // false.
        if (Input.touchCount > 0)
        {
            Platform.HasTouchInput = true;
        }
    }

    private void Start()
    {
        // Version
        version.text = "v" + Application.version;

        // Authenticate
        smallHeaderName.text = "Authenticating...";
        smallHeaderPlatform.sprite = null;
        // Achievements and the handler are registered before Authenticate, so the handler is in
        // place if authentication reports back to it.
        Platform.SetAchievements(achievementConfig.achievements);
        Platform.SetAuthenticationHandler(this);
        AuthenticationResult result = Platform.Authenticate();

        // UI for new account
        if (result == AuthenticationResult.Name)
        {
            namePopup.SetActive(true);
        }
        else if (result == AuthenticationResult.ScoreSharing)
        {
            Account account = Platform.CurrentAccount();
            shareField.text = shareDescriptions[(int)account.Type];
            sharePopup.SetActive(true);
        }

        // Promo popup
        if (_settings.ShowNutsPromo())
        {
            // nutsDescriptions holds the desktop text first and the mobile text second.
            bool mobile = Platform.IsMobilePlatform();
            nutsField.text = nutsDescriptions[mobile ? 1 : 0];
            nutsMobile.SetActive(mobile);
            nutsNonMobile.SetActive(!mobile);
            nutsPopup.SetActive(true);
        }
    }

    private void Awake()
    {
        // Adjustment for mobile devices
        if (Platform.IsMobilePlatform())
        {
            // Mobile caps frames to the display refresh rate truncated to an integer, e.g. 59.94
            // Hz becomes 59; -1 elsewhere leaves the platform default.
            Application.targetFrameRate = (int)Screen.currentResolution.refreshRateRatio.value;
        }
        else
        {
            Application.targetFrameRate = -1;
        }

        // Adjustment for non-desktops
        if (Platform.IsDesktopPlatform() || Platform.IsAndroidPlatform())
        {
            commonButtons.anchoredPosition = commonPositions[1];
            quitButton.SetActive(true);
        }
        else
        {
            commonButtons.anchoredPosition = commonPositions[0];
            quitButton.SetActive(false);
        }

        _audioSource = GetComponent<AudioSource>();
        _settings = Settings.Instance;
    }
}
