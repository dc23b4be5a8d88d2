/*
 * Drives the look and hover sound of a UI button from pointer events, tinting its child label or
 * its icon with the Button's own color block. Awake caches the Button, Image, AudioSource, child
 * TextMeshProUGUI and the shared Settings instance, so every other method relies on Awake having
 * run first. SetHighlighted marks the button as the current selection by swapping its sprite and
 * turning interactable off. The four pointer handlers each check interactable, so a highlighted
 * button ignores hover and press until it is set back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ButtonUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [Header("Shape")]
    public Sprite highlight;
    public Sprite normal;

    [Header("Icon")]
    public Image icon;
    public Color iconHighlight;
    public Color iconNormal;

    // Components
    private Button _button;
    private Image _image;
    private AudioSource _source;
    private TextMeshProUGUI _text;
    private Settings _settings;

    /// <summary>
    /// With a label present the icon is left untouched here, because the else-if reaches the icon
    /// only when no child text was found; the pointer handlers below tint both.
    /// </summary>
    public void SetHighlighted(bool highlighted)
    {
        if (highlighted)
        {
            _image.sprite = highlight;
            _button.interactable = false;

            if (_text != null)
            {
                _text.color = _button.colors.disabledColor;
            }
            else if (icon != null)
            {
                icon.color = iconHighlight;
            }
        }
        else
        {
            _image.sprite = normal;
            _button.interactable = true;

            if (_text != null)
            {
                _text.color = _button.colors.normalColor;
            }
            else if (icon != null)
            {
                icon.color = iconNormal;
            }
        }
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (_button.interactable)
        {
            if (_text != null)
            {
                _text.color = _button.colors.highlightedColor;
            }
            if (icon != null)
            {
                icon.color = _button.colors.highlightedColor;
            }
            // The hover click plays only when an AudioSource is attached and the sound level is
            // Full.
            if (_source != null && _settings.Sound == SoundLevel.Full)
            {
                _source.Play();
            }
        }
    }

    public void OnPointerExit(PointerEventData data)
    {
        if (_button.interactable)
        {
            if (_text != null)
            {
                _text.color = _button.colors.normalColor;
            }
            if (icon != null)
            {
                // Exit and release restore the icon to iconNormal rather than the color block's
                // normal color used for the text.
                icon.color = iconNormal;
            }
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        if (_button.interactable)
        {
            if (_text != null)
            {
                _text.color = _button.colors.pressedColor;
            }
            if (icon != null)
            {
                icon.color = _button.colors.pressedColor;
            }
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (_button.interactable)
        {
            if (_text != null)
            {
                _text.color = _button.colors.normalColor;
            }
            if (icon != null)
            {
                icon.color = iconNormal;
            }
        }
    }

    private void Awake()
    {
        _button = GetComponent<Button>();
        _image = GetComponent<Image>();
        _source = GetComponent<AudioSource>();
        _text = GetComponentInChildren<TextMeshProUGUI>();
        _settings = Settings.Instance;
    }
}
