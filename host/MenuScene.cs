/*
 * Builds the Menu scene in code: a camera, an event system and one canvas whose MainMenuUI gets a
 * field for every page, popup and button. `Build` calls the helpers in a fixed order; each either
 * sets fields on the menu or returns a hidden page for it to store. The achievement config is
 * built from a table and matched to AchievementType by index. The settings page's link to the
 * reset popup is set last, after Popups has made that popup. As in GameScene, `Make` stands in for
 * the `Build` helpers because this class has its own `Build` method.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Make = Build;

/// <summary>The "Menu" scene, as its scene file would hold it.</summary>
public static class MenuScene
{
    /// <summary>
    /// The achievements in AchievementType order. Increments is 1 for those Platform completes with
    /// one ReportAchievement, and the count for those ReportAchievementIncrement adds to.
    /// </summary>
    static readonly (string title, string description, int increments)[] AchievementTable =
    {
        ("First Mango", "Collect your first mango", 1),
        ("First Shield", "Pick up your first shield", 1),
        ("Century", "Reach 100 points in a run", 1),
        ("Double Century", "Reach 200 points in a run", 1),
        ("High Flyer", "Reach 500 points in a run", 1),
        ("Mango Picker", "Collect 50 mangoes in total", 50),
        ("Mango Farmer", "Collect 250 mangoes in total", 250),
        ("Mango Tycoon", "Collect 1000 mangoes in total", 1000),
        ("Mango Streak", "Collect a streak of 10 mangoes", 1),
        ("Mango Rush", "Collect a streak of 25 mangoes", 1),
        ("Mango Frenzy", "Collect a streak of 50 mangoes", 1),
        ("Daredevil", "Survive 60 seconds without a shield", 1),
        ("Shielded", "Keep a shield up for 15 seconds", 1),
        ("Untouchable", "Keep a shield up for 45 seconds", 1),
        ("First Run", "Finish a game", 1),
        ("Regular", "Reach 100 points in 10 games", 10),
        ("Veteran", "Reach 100 points in 50 games", 50),
    };

    /// <summary>
    /// CreditsPage makes one text object per line, named Credit0 to Credit3.
    /// </summary>
    static readonly string[] CreditLines =
    {
        "Design and code: Example Studio",
        "Art: Example Studio",
        "Music and sound: Example Studio",
        "Thanks for playing!",
    };

    /// <summary>
    /// The order matters at the end. SettingsPage runs before Popups, so settings.resetPopup can
    /// only be copied from the menu after Popups has set menu.resetPopup. Copying it earlier would
    /// take the field before Popups filled it.
    /// </summary>
    public static void Build()
    {
        Make.Object("Main Camera", null, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        Make.Object("EventSystem", null, typeof(EventSystem));

        // MainMenuUI and the click sound share the canvas, so every button on every page calls
        // back into this one component.
        GameObject canvas = Make.Ui("Canvas", null, typeof(MainMenuUI), typeof(AudioSource));
        canvas.GetComponent<AudioSource>().clip = Make.Clip("click");
        MainMenuUI menu = canvas.GetComponent<MainMenuUI>();
        Transform root = canvas.transform;

        // The config is built first and placed at the scene root rather than under the canvas.
        menu.achievementConfig = Config();
        Headers(menu, root);
        MainButtons(menu, root);
        menu.version = Make.Text("Version", root, "");
        menu.settings = SettingsPage(root);
        menu.scores = ScoresPage(menu, root);
        menu.achievements = AchievementsPage(root);
        menu.credits = CreditsPage(root);
        Popups(menu, root);
        menu.settings.resetPopup = menu.resetPopup;
    }

    static AchievementConfig Config()
    {
        AchievementConfig config = Make.Object("AchievementConfig", null, typeof(AchievementConfig)).GetComponent<AchievementConfig>();
        // One definition per table row, so the config always has as many achievements as the table
        // has rows.
        config.achievements = new AchievementDefinition[AchievementTable.Length];
        for (int i = 0; i < AchievementTable.Length; i++)
        {
            // The enum name is the id, so row i must be the AchievementType with value i. For
            // example, row 0's sprites become "achievement" + that name + "Complete" or
            // "Incomplete". If an index has no enum member, ToString gives the number itself as
            // the id.
            string id = ((AchievementType)i).ToString();
            config.achievements[i] = new AchievementDefinition
            {
                title = AchievementTable[i].title,
                description = AchievementTable[i].description,
                increments = AchievementTable[i].increments,
                imageComplete = Make.Sprite("achievement" + id + "Complete"),
                imageIncomplete = Make.Sprite("achievement" + id + "Incomplete"),
                color = new Color(1f, 0.77f, 0f),
                android = "android." + id,
                ios = "ios." + id,
            };
        }
        return config;
    }

    /// <summary>
    /// The large main header is visible, and the small header with its back button is hidden until
    /// a page opens.
    /// </summary>
    static void Headers(MainMenuUI menu, Transform root)
    {
        menu.mainHeader = Make.Image("MainHeader", root).gameObject;
        Make.Text("Title", menu.mainHeader.transform, "Runner");

        menu.smallHeader = Make.Hidden("SmallHeader", root, typeof(Image));
        Transform header = menu.smallHeader.transform;
        Make.IconButton("Back", header, menu.ButtonBack);
        menu.smallHeaderText = Make.Text("HeaderTitle", header, "");
        menu.smallHeaderPlatform = Make.Image("HeaderPlatform", header);
        menu.smallHeaderName = Make.Text("HeaderName", header, "");
        // Three platform icons, index 0 for local play; shareDescriptions in Popups follows the
        // same order.
        menu.smallHeaderIcons = new[]
        {
            Make.Sprite("platformLocal"),
            Make.Sprite("platformPlayStore"),
            Make.Sprite("platformGameCenter"),
        };
    }

    static void MainButtons(MainMenuUI menu, Transform root)
    {
        menu.buttons = Make.Ui("Buttons", root);
        Make.Button("Play", menu.buttons.transform, "Play", menu.ButtonPlay);
        menu.commonButtons = (RectTransform)Make.Ui("CommonButtons", menu.buttons.transform).transform;
        menu.commonPositions = new[] { new Vector2(0, -120), new Vector2(0, -60) };
        (string name, string label, UnityAction onClick)[] common =
        {
            ("Settings", "Settings", menu.ButtonSettings),
            ("Scores", "High Scores", menu.ButtonScores),
            ("Achievements", "Achievements", menu.ButtonAchievements),
            ("Credits", "Credits", menu.ButtonCredits),
            ("Quit", "Quit", menu.ButtonQuit),
        };
        // Each button sits 60 below the one before, from Settings at 0 down to Quit at −240.
        for (int i = 0; i < common.Length; i++)
        {
            Button button = Make.Button(common[i].name, menu.commonButtons, common[i].label, common[i].onClick);
            ((RectTransform)button.transform).anchoredPosition = new Vector2(0, -60 * i);
        }
        // Index 4 is the last child, Quit, because the loop adds these five buttons to
        // commonButtons in table order and nothing else goes there first.
        menu.quitButton = menu.commonButtons.GetChild(common.Length - 1).gameObject;

        // Two icon buttons, on the UI layer like every IconButton.
        menu.socials = Make.Ui("Socials", root);
        Make.IconButton("Instagram", menu.socials.transform, menu.ButtonInstagram);
        Make.IconButton("Web", menu.socials.transform, menu.ButtonWeb);
    }

    static SettingsUI SettingsPage(Transform root)
    {
        GameObject page = Make.Hidden("SettingsPage", root, typeof(SettingsUI));
        SettingsUI ui = page.GetComponent<SettingsUI>();
        Transform t = page.transform;

        // The lambdas drop the event's value, because MenuQuality, MenuSound and the other
        // handlers take no arguments.
        ui.qualityMenu = Make.Dropdown("Quality", Row("QualityRow", t, "Quality"), _ => ui.MenuQuality(), "Low", "Medium", "High");
        ui.soundMenu = Make.Dropdown("Sound", Row("SoundRow", t, "Sound"), _ => ui.MenuSound(), "None", "Minimal", "Full");
        ui.shareToggle = Make.Toggle("Sharing", Row("SharingRow", t, "Share scores online"), _ => ui.ToggleSharing());
        Transform fullscreenRow = Row("FullscreenRow", t, "Full screen");
        // The row itself is stored, not only its toggle, so the whole row, label included, can be
        // reached as one object; the name row is kept the same way.
        ui.fullscreenRow = fullscreenRow.gameObject;
        ui.fullScreenToggle = Make.Toggle("FullScreen", fullscreenRow, _ => ui.ToggleFullScreen());
        Transform nameRow = Row("NameRow", t, "Display name");
        ui.nameRow = nameRow.gameObject;
        ui.displayName = Make.Input("DisplayName", nameRow, _ => ui.InputName());

        Transform colorRow = Row("ColorRow", t, "Colours");
        // Label-less buttons whose images are stored rather than the buttons themselves.
        ui.baseColor = Make.Button("BaseColor", colorRow, null, ui.ButtonBaseColor).GetComponent<Image>();
        ui.highlightColor = Make.Button("HighlightColor", colorRow, null, ui.ButtonHiglightColor).GetComponent<Image>();
        ui.pangoBase = Make.Image("PangoBase", colorRow);
        ui.pangoOverlay = Make.Image("PangoOverlay", ui.pangoBase.transform);

        // SettingsUI.Awake colours these and wires their clicks.
        ui.colorChoice = Make.Hidden("ColorChoice", t, typeof(Image));
        // One swatch for each entry in Settings.ColorChoices, so the swatch count follows that
        // array.
        ui.colorButtons = new Image[Settings.ColorChoices.Length];
        for (int i = 0; i < ui.colorButtons.Length; i++)
        {
            Button swatch = Make.Button("Color" + i, ui.colorChoice.transform, null, null);
            ((RectTransform)swatch.transform).anchoredPosition = new Vector2(40 * (i % 5), -40 * (i / 5));
            ui.colorButtons[i] = swatch.GetComponent<Image>();
        }

        Make.Button("Reset", t, "Reset settings", ui.ButtonReset);
        return ui;
    }

    static ScoreUI ScoresPage(MainMenuUI menu, Transform root)
    {
        // The same score table as the game-over tab, made by Make.Scores, with a reset button
        // added below it at y −300.
        ScoreUI ui = Make.Hidden("ScoresPage", root, typeof(ScoreUI)).GetComponent<ScoreUI>();
        Make.Scores(ui, menu.ButtonScoresLocal, menu.ButtonScoresGlobal);
        Make.At(Make.Button("ResetScores", ui.transform, "Reset scores", menu.ButtonScoresReset), 0f, -300f);
        return ui;
    }

    static AchievementUI AchievementsPage(Transform root)
    {
        GameObject page = Make.Hidden("AchievementsPage", root, typeof(AchievementUI));
        AchievementUI ui = page.GetComponent<AchievementUI>();
        // The scroll view's contents object is the parent that rows are placed in, each 80 high.
        GameObject view = Make.Ui("ScrollView", page.transform, typeof(ScrollRect));
        ui.scrollRect = view.GetComponent<ScrollRect>();
        ui.scrollContents = Make.Ui("Contents", view.transform);
        ui.rowHeight = 80;
        ui.rowPrefab = AchievementRowPrefab();
        Make.Button("ResetAchievements", page.transform, "Reset achievements", ui.ButtonReset);
        return ui;
    }

    /// <summary>
    /// Built at the scene root and turned into a prefab: an icon, title, description and date, plus
    /// a progress frame holding a fill image and a text.
    /// </summary>
    static GameObject AchievementRowPrefab()
    {
        GameObject row = Make.Ui("AchievementRow", null, typeof(AchievementRowUI));
        AchievementRowUI ui = row.GetComponent<AchievementRowUI>();
        ui.icon = Make.Image("Icon", row.transform);
        ui.title = Make.Text("Title", row.transform, "");
        ui.description = Make.Text("Description", row.transform, "");
        ui.date = Make.Text("Date", row.transform, "");
        ui.progressFrame = Make.Image("ProgressFrame", row.transform);
        ui.progressFill = Make.Image("ProgressFill", ui.progressFrame.transform);
        ui.progressText = Make.Text("ProgressText", ui.progressFrame.transform, "");
        ui.hasImage = true;
        return Make.Prefab(row);
    }

    /// <summary>
    /// Hidden like the other pages; its lines are added in CreditLines order without positions.
    /// </summary>
    static GameObject CreditsPage(Transform root)
    {
        GameObject page = Make.Hidden("CreditsPage", root);
        for (int i = 0; i < CreditLines.Length; i++)
        {
            Make.Text("Credit" + i, page.transform, CreditLines[i]);
        }
        return page;
    }

    /// <summary>
    /// Makes the four hidden popups, each an image with its text and buttons as children, and
    /// stores each on the menu.
    /// </summary>
    static void Popups(MainMenuUI menu, Transform root)
    {
        menu.namePopup = Make.Hidden("NamePopup", root, typeof(Image));
        Transform name = menu.namePopup.transform;
        Make.Text("NamePrompt", name, "Choose a display name");
        // The name field and sharing toggle get no listeners here; only the OK button calls back
        // into the menu.
        menu.nameField = Make.Input("NameInput", name, null);
        Make.Text("NameSharingLabel", name, "Share my scores online");
        menu.nameScoreToggle = Make.Toggle("NameSharing", name, null);
        Make.Button("NameOk", name, "OK", menu.ButtonPlayerName);

        menu.sharePopup = Make.Hidden("SharePopup", root, typeof(Image));
        menu.shareField = Make.Text("ShareText", menu.sharePopup.transform, "");
        Make.Button("ShareYes", menu.sharePopup.transform, "Yes", menu.ButtonShareYes);
        Make.Button("ShareNo", menu.sharePopup.transform, "No", menu.ButtonShareNo);
        // Three descriptions, in the same order as the small header's platform icons.
        menu.shareDescriptions = new[]
        {
            "Share your scores on the online scoreboard under your display name?",
            "Share your scores on the online scoreboard under your Google Play name?",
            "Share your scores on the online scoreboard under your Game Center name?",
        };

        // The reset popup is made here but used by the settings page too, through the link set at
        // the end of Build.
        menu.resetPopup = Make.Hidden("ResetPopup", root, typeof(Image));
        Make.Text("ResetText", menu.resetPopup.transform, "Scores are no longer shared. Remove your scores from the online scoreboard too?");
        Make.Button("ResetYes", menu.resetPopup.transform, "Remove", menu.ButtonScoresResetGlobal);
        Make.Button("ResetNo", menu.resetPopup.transform, "Keep", menu.ButtonScoresResetNone);

        menu.nutsPopup = Make.Hidden("PromoPopup", root, typeof(Image));
        Transform promo = menu.nutsPopup.transform;
        menu.nutsField = Make.Text("PromoText", promo, "");
        menu.nutsMobile = Make.Image("NutsMobile", promo).gameObject;
        menu.nutsNonMobile = Make.Text("NutsNonMobile", promo, "Also on phones and tablets, or play it on the web.").gameObject;
        Make.Button("PromoApp", promo, "Get the app", menu.ButtonNutsApp);
        Make.Button("PromoWebsite", promo, "Visit the website", menu.ButtonNutsWebsite);
        Make.Button("PromoLater", promo, "Later", menu.ButtonNutsLater);
        menu.nutsDescriptions = new[] { "You're getting good! Try our other game, Nuts!", "You're getting good! Get our other game, Nuts, from the app store!" };
    }

    /// <summary>A settings row: a UI object with a label, for the widget put in it.</summary>
    static Transform Row(string name, Transform parent, string label)
    {
        // A row is a plain UI object with a label child; the caller puts its widget into the
        // returned transform.
        Transform row = Make.Ui(name, parent).transform;
        Make.Text(name + "Label", row, label);
        return row;
    }
}
