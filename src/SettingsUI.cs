/*
 * Binds the settings panel controls to the shared Settings instance: each handler writes its
 * control's value and saves, while ApplySettings pushes stored values back into the controls.
 * _settingsLoading is raised during ApplySettings so that callbacks fired by setting control
 * values in code return early instead of saving again. Color picking takes two steps: a base or
 * highlight button opens the shared palette and records _colorMode, and the palette button's index
 * is then applied to that slot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{
    [Header("Colors")]
    public GameObject colorChoice;
    public Image[] colorButtons;
    public Image baseColor;
    public Image highlightColor;
    public Image pangoBase;
    public Image pangoOverlay;

    [Header("Components")]
    public GameObject nameRow;
    public GameObject fullscreenRow;
    public TMP_InputField displayName;
    public TMP_Dropdown qualityMenu;
    public TMP_Dropdown soundMenu;
    public Toggle shareToggle;
    public Toggle fullScreenToggle;
    public GameObject resetPopup;

    ColorMode _colorMode;
    Settings _settings;
    bool _settingsLoading;

    public void ToggleSharing()
    {
        if (_settingsLoading) return;

        _settings.ShareScores = shareToggle.isOn;
        _settings.Save();
        // Only turning sharing off opens the reset popup. Turning it on just saves.
        if (!_settings.ShareScores)
        {
            resetPopup.SetActive(true);
        }
    }

    public void ToggleFullScreen()
    {
        if (_settingsLoading) return;

        _settings.FullScreen = fullScreenToggle.isOn;
        _settings.Save();
    }

    public void MenuQuality()
    {
        if (_settingsLoading) return;

        // The dropdown index is cast straight to the enum, so the option order must match the enum
        // order.
        _settings.RenderQuality = (QualityLevel)qualityMenu.value;
        _settings.Save();
    }

    public void MenuSound()
    {
        if (_settingsLoading) return;

        _settings.Sound = (SoundLevel)soundMenu.value;
        _settings.Save();
    }

    public void InputName()
    {
        // This handler has no loading guard and hands the text directly to the platform.
        Platform.SetDisplayName(displayName.text);
    }

    public void ButtonBaseColor()
    {
        colorChoice.SetActive(true);
        colorChoice.transform.position = baseColor.transform.position;
        _colorMode = ColorMode.Base;
    }

    public void ButtonHiglightColor()
    {
        colorChoice.SetActive(true);
        colorChoice.transform.position = highlightColor.transform.position;
        _colorMode = ColorMode.Highlight;
    }

    /// <summary>
    /// With _colorMode still None, no color changes but the settings are still saved.
    /// </summary>
    public void ButtonColorChoice(int index)
    {
        colorChoice.SetActive(false);

        if (_colorMode == ColorMode.Base)
        {
            SetBaseColor(index);
        }
        else if (_colorMode == ColorMode.Highlight)
        {
            SetHighlightColor(index);
        }

        _settings.Save();
    }

    public void ButtonReset()
    {
        // After the reset, ApplySettings repaints the controls under the loading guard, so their
        // callbacks do not save again.
        _settings.Reset();
        ApplySettings();
    }

    void SetBaseColor(int index)
    {
        Color color = Settings.ColorChoices[index];
        // The swatch and the preview layer take the same color, and the settings store only the
        // palette index.
        baseColor.color = pangoBase.color = color;
        _settings.ColorBase = index;
    }

    void SetHighlightColor(int index)
    {
        Color color = Settings.ColorChoices[index];
        highlightColor.color = pangoOverlay.color = color;
        _settings.ColorHighlight = index;
    }

    void ApplySettings()
    {
        _settingsLoading = true;

        qualityMenu.value = (int)_settings.RenderQuality;
        soundMenu.value = (int)_settings.Sound;
        shareToggle.isOn = _settings.ShareScores;
        fullScreenToggle.isOn = _settings.FullScreen;
        SetBaseColor(_settings.ColorBase);
        SetHighlightColor(_settings.ColorHighlight);

        var account = Platform.CurrentAccount();
        if (account.Editable)
        {
            displayName.text = account.Name;
            nameRow.SetActive(true);
        }
        else
        {
            nameRow.SetActive(false);
        }

        // The fullscreen row appears only on desktop platforms.
        fullscreenRow.SetActive(Platform.IsDesktopPlatform());

        _settingsLoading = false;
    }

    void Awake()
    {
        _colorMode = ColorMode.None;
        _settings = Settings.Instance;
        _settingsLoading = false;

        // Add color button events
        for (int i = 0; i < Settings.ColorChoices.Length; i++)
        {
            // colorButtons needs at least as many entries as Settings.ColorChoices.
            colorButtons[i].color = Settings.ColorChoices[i];

            // Don't capture the reference to i
            int index = i;
            colorButtons[i].GetComponent<Button>().onClick.AddListener(() => ButtonColorChoice(index));
        }

        // Get values from save file
        ApplySettings();
    }
}
