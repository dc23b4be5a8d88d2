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

    /// <summary>
    /// A button without a label whose child image is the ButtonUI icon; on the UI layer (6), where
    /// a touch does not jump.
    /// </summary>
    public static Button IconButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Button(name, parent, null, onClick);
        button.gameObject.layer = 6;
        ButtonUI ui = button.GetComponent<ButtonUI>();
        ui.icon = Image(name + "Icon", button.transform);
        ui.icon.color = ui.iconNormal;
        return button;
    }

    /// <summary>Places a UI object on its parent and returns it.</summary>
    public static T At<T>(T ui, float x, float y) where T : Component
    {
        ((RectTransform)ui.transform).anchoredPosition = new Vector2(x, y);
        return ui;
    }

    /// <summary>
    /// The local and online score table on a ScoreUI, as both scenes hold it: Personal and Global
    /// buttons, ten rows from a row prefab, scroll arrows, a spinner and a failure notice.
    /// </summary>
    public static ScoreUI Scores(ScoreUI scores, UnityAction personal, UnityAction global)
    {
        Transform t = scores.transform;
        scores.buttonPersonal = At(Button("Personal", t, "Personal", personal), -120f, 260f).GetComponent<ButtonUI>();
        scores.buttonGlobal = At(Button("Global", t, "Global", global), 120f, 260f).GetComponent<ButtonUI>();
        Transform titles = At(Ui("RowTitles", t).transform, 0f, 210f);
        At(Text("RankTitle", titles, "Rank"), -300f, 0f);
        scores.rowTitle = Text("RowTitle", titles, "Date");
        At(Text("ScoreTitle", titles, "Score"), 300f, 0f);
        GameObject spinner = scores.loadingSpinner = Hidden("LoadingSpinner", t, typeof(SpinnerUI));
        At(spinner.transform, 0f, 180f);
        spinner.GetComponent<SpinnerUI>().spinner = (RectTransform)Image("SpinnerIcon", spinner.transform).transform;
        spinner.GetComponent<SpinnerUI>().speed = 180f;
        scores.loadingFailed = Hidden("LoadingFailed", t, typeof(Image));
        At(scores.loadingFailed.transform, 0f, 180f);
        Text("LoadingFailedText", scores.loadingFailed.transform, "Could not load the online scores.");
        scores.rowRoot = At(Ui("Rows", t).transform, 0f, 170f);
        scores.rowCount = 10;
        scores.rowHeight = 40f;
        scores.scrollFrame = At(Ui("ScrollFrame", t).transform, 500f, 0f).gameObject;
        scores.scrollUp = At(IconButton("ScrollUp", scores.scrollFrame.transform, scores.ScrollGlobalUp), 0f, 150f).GetComponent<ButtonUI>();
        scores.scrollDown = At(IconButton("ScrollDown", scores.scrollFrame.transform, scores.ScrollGlobalDown), 0f, -150f).GetComponent<ButtonUI>();
        scores.rowOdd = new Color(0.16f, 0.16f, 0.2f);
        scores.rowEven = new Color(0.2f, 0.2f, 0.25f);
        scores.rowCurrent = new Color(0.45f, 0.3f, 0f);
        scores.scoreTop = new Color(1f, 0.77f, 0f);
        scores.scoreCurrent = Color.white;
        scores.scoreNormal = new Color(0.85f, 0.85f, 0.85f);
        scores.scoreEmpty = new Color(0.5f, 0.5f, 0.5f);

        GameObject row = Ui("ScoreRow", null, typeof(Image), typeof(ScoreRowUI));
        row.GetComponent<Image>().sprite = Sprite("scoreRow");
        ScoreRowUI rowUI = row.GetComponent<ScoreRowUI>();
        rowUI.rank = At(Text("Rank", row.transform, "--"), -300f, 0f);
        rowUI.heading = Text("Heading", row.transform, "--");
        rowUI.score = At(Text("Score", row.transform, "--"), 300f, 0f);
        rowUI.background = row.GetComponent<Image>();
        rowUI.rectTransform = (RectTransform)row.transform;
        scores.rowPrefab = Prefab(row);
        return scores;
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
