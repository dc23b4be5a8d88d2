using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What a scene file would hold, made in code: objects, UI widgets and blank placeholder art.
/// </summary>
public static class Build
{
    public static GameObject Object(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A UI object: it has a RectTransform, and `show` lists it.</summary>
    public static GameObject Ui(string name, Transform parent, params Type[] types)
    {
        Type[] all = new Type[types.Length + 1];
        all[0] = typeof(RectTransform);
        types.CopyTo(all, 1);
        return Object(name, parent, all);
    }

    /// <summary>A hidden UI object, as a page or popup that a scene keeps switched off.</summary>
    public static GameObject Hidden(string name, Transform parent, params Type[] types)
    {
        GameObject go = Ui(name, parent, types);
        go.SetActive(false);
        return go;
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        TextMeshProUGUI label = Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    public static Image Image(string name, Transform parent)
    {
        Image image = Ui(name, parent, typeof(Image)).GetComponent<Image>();
        image.sprite = Sprite(name);
        return image;
    }

    /// <summary>
    /// A button with ButtonUI and, when label is given, a child text; sound adds the AudioSource
    /// that hovering clicks.
    /// </summary>
    public static Button Button(string name, Transform parent, string label, UnityAction onClick, bool sound = true)
    {
        GameObject go = Ui(name, parent, typeof(Image), typeof(Button));
        if (sound)
        {
            go.AddComponent<AudioSource>().clip = Clip("hover");
        }
        go.GetComponent<Image>().sprite = Sprite("button");
        if (label != null)
        {
            Text(name + "Label", go.transform, label);
        }
        ButtonUI ui = go.AddComponent<ButtonUI>();
        ui.normal = go.GetComponent<Image>().sprite;
        ui.highlight = Sprite("buttonHighlight");
        ui.iconNormal = Color.white;
        ui.iconHighlight = new Color(1f, 0.77f, 0f);
        Button button = go.GetComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChange)
    {
        Toggle toggle = Ui(name, parent, typeof(Toggle)).GetComponent<Toggle>();
        if (onChange != null)
        {
            toggle.onValueChanged.AddListener(onChange);
        }
        return toggle;
    }

    public static TMP_Dropdown Dropdown(string name, Transform parent, UnityAction<int> onChange, params string[] options)
    {
        TMP_Dropdown dropdown = Ui(name, parent, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
        dropdown.options.AddRange(options);
        if (onChange != null)
        {
            dropdown.onValueChanged.AddListener(onChange);
        }
        return dropdown;
    }

    public static TMP_InputField Input(string name, Transform parent, UnityAction<string> onEndEdit)
    {
        TMP_InputField field = Ui(name, parent, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        if (onEndEdit != null)
        {
            field.onEndEdit.AddListener(onEndEdit);
        }
        return field;
    }

    /// <summary>Takes the object out of the scene as a prefab: no messages, copies come out active.</summary>
    public static GameObject Prefab(GameObject go)
    {
        return Engine.MakePrefab(go);
    }

    // Blank placeholder art and sound.
    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    public static Material Material(string name)
    {
        return new Material { name = name };
    }

    public static Mesh Mesh(string name)
    {
        return new Mesh { name = name };
    }
}
