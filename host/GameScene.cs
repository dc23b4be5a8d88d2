/*
 * Builds the Game scene's objects in code, as a scene file would hold them. The shared prefabs
 * (hints, obstacles, pickups, decorations) are made once in an Assets bundle and passed to
 * MakeBlock, so both ground blocks point at the same instances. `Build` then fills in the World
 * component: post-processing, the two blocks, the critter, and the player, weather and UI from
 * their own factory methods. Every piece comes from the `Build` helpers, under the alias `Make`.
 * The alias is needed because inside this class the plain name `Build` finds the method of that
 * name, not the helper class.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Make = Build;

/// <summary>
/// The "Game" scene, as its scene file would hold it: the world with two ground blocks and the
/// critter, the player, the weather, the in-game UI, the event system and the main camera.
/// Heights are in ground steps; the player stands at x 0 and the blocks scroll left past it.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Used both as the world's size and as the spacing unit for blocks: block i is placed at x 2 ×
    /// 16 × i, so block 0 sits at 0 and block 1 at 32.
    /// </summary>
    const int Size = 16;

    /// <summary>The prefabs (assets) that both blocks share.</summary>
    sealed class Assets
    {
        /// <summary>
        /// Each hint field holds one prefab, shared by the Ground of both blocks through MakeBlock.
        /// </summary>
        public GameObject spaceHint;
        public GameObject tapHint;
        public GameObject jumpHint;
        public GameObject mangoHint;
        public GameObject obstacleHint;
        /// <summary>
        /// This same array object becomes each block's Obstacles.prefabs, and its two items are
        /// also listed in world.prefabs.
        /// </summary>
        public GameObject[] obstacles;
        /// <summary>
        /// Kept in threshold order, shield before mango. The last entry has probability 1, so a
        /// roll that passes the shield threshold still lands on a mango.
        /// </summary>
        public PickupEntry[] pickups;
        /// <summary>
        /// The same entries, with the same prefab instances, are given to the Decorations of both
        /// blocks.
        /// </summary>
        public DecorationEntry[] decorations;
    }

    /// <summary>
    /// Order matters here. The assets must exist before MakeBlock runs, and world.prefabs is built
    /// from the same references the blocks hold, so the pool and the blocks agree on which prefab
    /// objects they use.
    /// </summary>
    public static void Build()
    {
        Make.Object("EventSystem", null, typeof(EventSystem));
        // The camera sits 2 units up and 10 back from the origin, where the player starts
        // (initialPosition is zero).
        Make.Object("MainCamera", null, typeof(Camera)).transform.position = new Vector3(0f, 2f, -10f);

        World world = Make.Object("World", null, typeof(World)).GetComponent<World>();
        world.size = Size;
        world.speed = 5f;
        world.speedVelocity = 0.1f;
        world.speedAcceleration = 0.02f;
        world.generatePickups = true;
        world.showTutorial = true;
        world.replayTimeout = 1.5f;
        world.prefabPoolSize = 8;

        // The volume is parented under World; its profile gets default-setting Vignette and Bloom
        // overrides that world.volume can then reach.
        Volume volume = Make.Object("PostProcess", world.transform, typeof(Volume)).GetComponent<Volume>();
        volume.profile.components.Add(new Vignette());
        volume.profile.components.Add(new Bloom());
        world.volume = volume;

        // Pickup entries in threshold order: a roll up to 0.1 gives a shield, any other a mango.
        GameObject shieldHint = Hint("ShieldHint", "Shields protect you from obstacles", 5);
        // Made once here rather than inside MakeBlock, so the two blocks never get separate copies
        // of a prefab.
        Assets assets = new Assets
        {
            spaceHint = Hint("SpaceHint", "Press space to jump", 1),
            tapHint = Hint("TapHint", "Tap to jump", 1),
            obstacleHint = Hint("ObstacleHint", "Jump over obstacles", 2),
            jumpHint = Hint("JumpHint", "Jump again in the air for a double jump", 3),
            mangoHint = Hint("MangoHint", "Mangoes give fuel", 4),
            obstacles = new[] { Obstacle("Boulder", 0.45f), Obstacle("Stump", 0.4f) },
            pickups = new[]
            {
                new PickupEntry { prefab = PickupPrefab("ShieldPickup", 0, 5f, shieldHint, 5), probability = 0.1f },
                new PickupEntry { prefab = PickupPrefab("Mango", 3, 0f, null, 0), probability = 1f }
            },
            // Two types allowed on cliffs (cliff 0), so every column takes one unlike the last.
            decorations = new[] { Decoration("Tree", 4f, 0.3f, 0), Decoration("Bush", 2.5f, 0.2f, 0), Decoration("Stone", 1.5f, 0.2f, 2) }
        };
        // Lists the seven prefabs from the assets: two obstacles, two pickups and three
        // decorations, in that order. The tutorial hint prefabs are not in this list.
        world.prefabs = new[]
        {
            assets.obstacles[0], assets.obstacles[1], assets.pickups[0].prefab, assets.pickups[1].prefab,
            assets.decorations[0].prefab, assets.decorations[1].prefab, assets.decorations[2].prefab
        };
        // Exactly two blocks. Each is built from the same assets and differs only in its index,
        // which sets its name suffix and its position.
        world.blocks = new Block[2];
        for (int i = 0; i < world.blocks.Length; i++)
        {
            // Passing the index places Block0 at x 0 and Block1 at x 32, directly after it.
            world.blocks[i] = MakeBlock(i, world.transform, assets);
        }

        // The critter runs behind the player (z 3 to 5), so their spheres never meet; a tap on it
        // through the camera plays its particles.
        GameObject critter = Make.Object("Critter", world.transform, typeof(MeshRenderer), typeof(SphereCollider));
        // A radius-1 sphere for the critter, much larger than the player's 0.4.
        critter.GetComponent<SphereCollider>().radius = 1f;
        critter.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("critter");
        world.critter = critter;
        // Two carried-item children, a mango and a leaf, parented to the critter so they move with
        // it.
        world.critterCarry = new[] { Make.Object("CritterMango", critter.transform), Make.Object("CritterLeaf", critter.transform) };
        world.critterParticles = Make.Object("CritterParticles", critter.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        world.critterOffset = 0.3f;
        world.critterChance = 0.01f;
        world.critterDelay = 4f;
        world.critterMinimum = 1f;
        world.critterFade = 2f;
        world.critterDepthRange = new Vector2(3f, 5f);
        // The spawn range is all negative x (−14 to −8), to the left of the player's x 0.
        world.critterSpawnRange = new Vector2(-14f, -8f);
        world.critterSpeedRange = new Vector2(0.3f, 0.8f);
        // Switched off only after its children and fields are set, so the critter starts out
        // hidden.
        critter.SetActive(false);

        // The player, weather and UI are made at the scene root, not under World, and are reached
        // only through these fields.
        world.player = MakePlayer();
        world.weather = MakeWeather();
        world.gameUI = MakeUI();
    }

    /// <summary>
    /// Builds one scrolling block: ground, obstacles, pickups, grass, decorations, rain and jump
    /// effects. Every child name ends in the index, and every prefab comes from the shared assets.
    /// </summary>
    static Block MakeBlock(int index, Transform parent, Assets assets)
    {
        string n = index.ToString();
        Block block = Make.Object("Block" + n, parent, typeof(Block)).GetComponent<Block>();
        Transform t = block.transform;
        // Worked example: for index 1 this is 2 × 16 × 1 = 32, so the second block starts one
        // double-size span to the right.
        t.localPosition = new Vector3(2 * Size * index, 0f, 0f);

        Ground ground = block.ground = Make.Object("Ground" + n, t, typeof(Ground)).GetComponent<Ground>();
        // In ground steps, per the class note: from two steps below the base up to four above it.
        ground.heightRange = new Vector2Int(-2, 4);
        ground.verticalScale = 8f;
        ground.cornerOffset = 0.15f;
        ground.depth = 1f;
        // Flat runs of at least 12 columns: in the first tutorial run block 1's forced step then
        // comes once, at column 5 (x 21), with one space hint.
        ground.minLength = 12;
        // One step at most between columns, the wall height that MakePlayer's jump is tuned to
        // climb.
        ground.maxStep = 1;
        ground.materialNormal = Make.Material("ground");
        ground.materialLow = Make.Material("groundLow");
        ground.uvScale = 0.25f;
        // Both the space hint and the tap hint are tutorial step 1. The obstacle hint goes to
        // Obstacles below, and the shield hint goes on the shield pickup rather than on Ground.
        ground.spaceAnnotation = assets.spaceHint;
        ground.tapAnnotation = assets.tapHint;
        ground.jumpAnnotation = assets.jumpHint;
        ground.mangoAnnotation = assets.mangoHint;

        Obstacles obstacles = block.obstacles = Make.Object("Obstacles" + n, t, typeof(Obstacles)).GetComponent<Obstacles>();
        obstacles.depth = 0f;
        obstacles.maxObstacles = 6;
        obstacles.probabilityBase = 0.1f;
        obstacles.probabilityReset = -0.3f;
        obstacles.probabilityIncrement = 0.1f;
        // Assigns the shared array itself, so a change to it shows up in both blocks.
        obstacles.prefabs = assets.obstacles;
        obstacles.obstacleAnnotation = assets.obstacleHint;

        // Pickups use the same reset and increment as obstacles but a base of 0.3 instead of 0.1,
        // and allow up to 8 per block against 6 obstacles.
        Pickups pickups = block.pickups = Make.Object("Pickups" + n, t, typeof(Pickups)).GetComponent<Pickups>();
        pickups.depth = 0f;
        pickups.heightRange = new Vector2(0.5f, 1.5f);
        pickups.maxPickups = 8;
        pickups.obstacleDistance = 1.2f;
        pickups.obstacleOffset = 1.5f;
        pickups.probabilityBase = 0.3f;
        pickups.probabilityReset = -0.3f;
        pickups.probabilityIncrement = 0.1f;
        pickups.pickups = assets.pickups;

        // Per-quality arrays: Low, Medium, High.
        Grass grass = block.grass = Make.Object("Grass" + n, t, typeof(Grass)).GetComponent<Grass>();
        // Each of clusterSize, clusterRadius, foliageCount, foliageCountMobile and mesh holds
        // three entries, indexed Low, Medium, High. The mobile counts are lower at every level,
        // for example 200 against 300 on High.
        grass.scale = new Vector2(0.6f, 1.2f);
        grass.rotation = new Vector2(-15f, 15f);
        grass.obstacleRotation = new Vector2(-40f, 0f);
        grass.obstacleOffset = new Vector2(-0.5f, 0f);
        grass.obstacleScale = new Vector2(0.5f, 1f);
        grass.clusterSize = new[] { new Vector2Int(2, 5), new Vector2Int(3, 7), new Vector2Int(4, 9) };
        grass.clusterRadius = new[] { new Vector2(0.5f, 1f), new Vector2(0.5f, 1.5f), new Vector2(0.75f, 2f) };
        grass.foliageCount = new[] { 60, 150, 300 };
        grass.foliageCountMobile = new[] { 40, 100, 200 };
        grass.materialNormal = Make.Material("grass");
        grass.materialLow = Make.Material("grassLow");
        grass.mesh = new[] { Make.Mesh("grassLow"), Make.Mesh("grassMedium"), Make.Mesh("grassHigh") };
        grass.colors = new[] { new Color(0.35f, 0.6f, 0.2f), new Color(0.45f, 0.7f, 0.25f), new Color(0.3f, 0.5f, 0.15f) };

        Decorations decorations = block.decorations = Make.Object("Decorations" + n, t, typeof(Decorations)).GetComponent<Decorations>();
        decorations.maxDecorations = 10;
        decorations.probabilityBase = 0.2f;
        decorations.probabilityIncrement = 0.05f;
        decorations.decorations = assets.decorations;

        // Each block gets its own rain system, placed 12 units above the block's origin, so the
        // rain moves with its block.
        GameObject rain = Make.Object("Rain" + n, t, typeof(ParticleSystem));
        rain.transform.localPosition = new Vector3(0f, 12f, 0f);
        block.rain = rain.GetComponent<ParticleSystem>();
        // Two particle effects per block, each parented to the block rather than to the player.
        block.jumpEffects = new[]
        {
            new JumpEffect { system = Particles("JumpUp" + n, t), count = new Vector2Int(4, 16), density = new Vector2Int(2, 12), attenuate = true },
            new JumpEffect { system = Particles("JumpAir" + n, t), count = new Vector2Int(6, 6), density = new Vector2Int(0, 1), attenuate = false }
        };
        return block;
    }

    /// <summary>
    /// A jump (10 up, 30 down) peaks at about 1.6 after 0.33 s: it stays above half a step
    /// (cliffBuffer) for about 0.55 s, enough to climb a one-step wall, and lifts the player's
    /// sphere clear of an obstacle's for 0.25 s (speed 4.25) to 0.36 s (speed 8) of key timing.
    /// </summary>
    static Player MakePlayer()
    {
        // Sphere collider, audio source and Player on one root object; the body, shield and crash
        // particles are added as children below.
        GameObject go = Make.Object("Player", null, typeof(SphereCollider), typeof(AudioSource), typeof(Player));
        SphereCollider sphere = go.GetComponent<SphereCollider>();
        sphere.radius = 0.4f;
        // With the centre raised by the radius (0.4 − 0.4 = 0), the sphere's bottom touches y 0.
        sphere.center = new Vector3(0f, 0.4f, 0f);
        Player player = go.GetComponent<Player>();
        // Starts at 15 of a maximum 20 fuel, and each jump or move costs 1. A mango's 3 fuel from
        // PickupPrefab takes 15 up to 18.
        player.initialFuel = 15;
        player.maximumFuel = 20;
        player.jumpCost = 1;
        player.moveCost = 1;
        player.rotationSpeed = 90f;
        player.rotationMesh = Renderer("PlayerBody", go.transform);
        player.shieldMesh = Renderer("Shield", go.transform);
        player.crashParticles = Particles("CrashParticles", go.transform);
        player.initialPosition = Vector3.zero;
        player.jumpVelocity = 10f;
        player.jumpGravity = 30f;
        player.jumpBuffer = 0.2f;
        player.obstacleBuffer = 0.3f;
        player.cliffBuffer = 0.5f;
        // Seven descending times from 3 s down to 0.
        player.shieldFlickerTime = new[] { 3f, 2f, 1.5f, 1f, 0.5f, 0.25f, 0f };
        player.shieldFlickerSound = Make.Clip("shieldFlicker");
        player.shieldEndSound = Make.Clip("shieldEnd");
        // A blue channel of 2 is above 1, so this is an HDR colour, bright enough for the Bloom
        // added in Build to act on.
        player.shieldColor = new Color(0.3f, 0.8f, 2f);
        player.mangoDoubleTime = 1.5f;
        // Each list holds two blank clips, for example jumpUp0 and jumpUp1.
        player.audioJumpUp = Clips("jumpUp", 2);
        player.audioJumpAir = Clips("jumpAir", 2);
        player.audioJumpLand = Clips("jumpLand", 2);
        player.audioCrash = Clips("crash", 2);
        player.audioStart = Make.Clip("start");
        return player;
    }

    /// <summary>After 12 s of one weather each frame has a 1% chance to turn; turning takes 3 s.</summary>
    static Weather MakeWeather()
    {
        // Built at the scene root, with its sun, sky, fog and rain-sound objects as children.
        Weather weather = Make.Object("Weather", null, typeof(Weather)).GetComponent<Weather>();
        Transform t = weather.transform;
        weather.sun = Make.Object("Sun", t, typeof(Light)).GetComponent<Light>();
        weather.sky = Renderer("Sky", t);
        weather.fog = Renderer("Fog", t);
        weather.rainSource = Make.Object("RainSound", t, typeof(AudioSource)).GetComponent<AudioSource>();
        // Both arrays hold four materials, and the loop fills them in pairs: fog i and sky i are
        // made on the same pass.
        weather.fogMaterials = new Material[4];
        weather.skyMaterials = new Material[4];
        for (int i = 0; i < 4; i++)
        {
            weather.fogMaterials[i] = Make.Material("fog" + i);
            weather.skyMaterials[i] = Make.Material("sky" + i);
        }
        // The clear and rainy values that follow are set side by side for each property: top,
        // bottom, sun, clouds, ambient, backdrop, brightness, temperature and fog.
        weather.duration = 12f;
        weather.transitionTime = 3f;
        weather.changeChance = 0.01f;
        weather.rainySounds = Clips("rain", 2);
        weather.clearTop = new Color(0.3f, 0.6f, 1f);
        weather.clearBottom = new Color(0.8f, 0.9f, 1f);
        weather.clearSun = new Color(1f, 0.95f, 0.8f);
        weather.clearClouds = Color.white;
        weather.clearAmbient = new Color(0.6f, 0.6f, 0.65f);
        weather.clearBackdrop = new Color(0.5f, 0.7f, 0.5f);
        weather.clearBrightness = 1.2f;
        weather.clearTemperature = 6500f;
        weather.clearFog = 0f;
        weather.rainyTop = new Color(0.3f, 0.35f, 0.4f);
        weather.rainyBottom = new Color(0.5f, 0.55f, 0.6f);
        weather.rainySun = new Color(0.6f, 0.6f, 0.6f);
        weather.rainyClouds = new Color(0.4f, 0.4f, 0.45f);
        weather.rainyAmbient = new Color(0.35f, 0.35f, 0.4f);
        weather.rainyBackdrop = new Color(0.3f, 0.4f, 0.35f);
        weather.rainyBrightness = 0.5f;
        weather.rainyTemperature = 8000f;
        // Fog runs from 0 when clear to 0.8 when rainy, and rain volume only has a rainy value.
        weather.rainyFog = 0.8f;
        weather.rainyVolume = 0.6f;
        return weather;
    }

    static GameUI MakeUI()
    {
        // The canvas holds GameUI and a click sound, so every button handler below is a method on
        // this one component.
        GameObject canvas = Make.Ui("Canvas", null, typeof(AudioSource), typeof(GameUI));
        canvas.GetComponent<AudioSource>().clip = Make.Clip("click");
        GameUI ui = canvas.GetComponent<GameUI>();
        Transform c = canvas.transform;

        // Laid out on a 1920 x 1080 canvas around its centre; `show` lists siblings top to bottom.
        // The heads-up display: three taps on the score frame show the frame rate.
        GameObject scoreFrame = Make.Ui("ScoreFrame", c, typeof(Image), typeof(Button));
        // On the 1920 × 1080 canvas the top edge is at y 540, so y 480 sits 60 below it.
        Make.At(scoreFrame.transform, 0f, 480f);
        scoreFrame.GetComponent<Button>().onClick.AddListener(ui.ButtonFPS);
        ui.scoreFrame = scoreFrame;
        ui.scoreText = Make.At(Make.Text("Score", scoreFrame.transform, "Score: 0"), 0f, 15f);
        ui.streakText = Make.At(Make.Text("Streak", scoreFrame.transform, "0 streak"), 0f, -15f);
        ui.streakColorBase = Color.white;
        ui.streakColorFlash = new Color(1f, 0.77f, 0f);
        ui.streakFlashRate = 0.25f;
        // Hidden at first. It sits at x −880, near the left edge at −960, across from the pause
        // button at +880.
        ui.fpsText = Make.Hidden("FPS", c, typeof(TextMeshProUGUI), typeof(FPSCounterUI));
        Make.At(ui.fpsText.transform, -880f, 480f);
        ui.fuelFrame = Make.At(Make.Image("FuelFrame", c), 0f, 420f);
        ui.fuelBar = Make.Image("FuelBar", ui.fuelFrame.transform);
        // Five fuel, out of the player's maximum of 20.
        ui.lowFuel = 5;
        ui.flashRate = 0.3f;
        ui.flashColor = new Color(1f, 0.2f, 0.1f);
        ui.pauseButton = Make.At(Make.IconButton("Pause", c, ui.ButtonPause), 880f, 480f).gameObject;
        ui.soundButton = Make.At(Make.IconButton("Sound", c, ui.ButtonSound), 880f, 400f).gameObject;
        ui.soundImage = ui.soundButton.GetComponent<ButtonUI>().icon;
        // Three sprites in the order none, minimal, full, matching the order of the Sound dropdown
        // on the settings page.
        ui.soundImages = new[] { Make.Sprite("soundNone"), Make.Sprite("soundMinimal"), Make.Sprite("soundFull") };

        // Pause panel.
        ui.pause = Make.Hidden("PausePanel", c);
        Make.At(Make.Text("PauseTitle", ui.pause.transform, "Paused"), 0f, 120f);
        Make.At(Make.Button("Resume", ui.pause.transform, "Resume", ui.ButtonResume), 0f, 40f);
        Make.At(Make.Button("Restart", ui.pause.transform, "Restart", ui.ButtonRestart), 0f, -40f);
        Make.At(Make.Button("Quit", ui.pause.transform, "Quit", ui.ButtonQuit), 0f, -120f);

        // Game-over panel: a results tab and a scores tab; never shown with the pause panel.
        GameObject over = ui.gameOver = Make.Hidden("GameOver", c);
        Transform o = over.transform;
        Make.At(Make.Text("GameOverTitle", o, "Game Over"), 0f, 420f);
        ui.resultsButton = Make.At(Make.Button("Results", o, "Results", ui.ButtonResults), -120f, 340f).GetComponent<ButtonUI>();
        ui.scoresButton = Make.At(Make.Button("HighScores", o, "High Scores", ui.ButtonHighScores), 120f, 340f).GetComponent<ButtonUI>();
        GameObject results = ui.gameOverResults = Make.Ui("ResultsPanel", o);
        // The four stat rows are 60 apart, from y 200 down to 20; each stores only its count text.
        ui.mangoCount = Stat("Mango", "Mangoes", results.transform, 200f);
        ui.shieldCount = Stat("Shield", "Shields", results.transform, 140f);
        ui.clockCount = Stat("Clock", "Time", results.transform, 80f);
        ui.scoreCount = Stat("Score", "Score", results.transform, 20f);
        // Starts empty, to be filled from the tips list below.
        ui.tipText = Make.At(Make.Text("Tip", results.transform, ""), 0f, -80f);
        ui.tips = new[]
        {
            "Jump again in the air for a double jump.",
            "Every jump costs fuel; mangoes give it back.",
            "A shield lets you run through obstacles, but not walls.",
            "Take mangoes one after another to build a streak.",
            "Tap the critter when it runs by."
        };
        // The scores tab is left switched on inside the hidden panel, so its Awake runs when the panel
        // first shows, before a posted score's answer is parked on it.
        ui.gameOverScores = Make.Scores(Make.Ui("GameOverScores", o, typeof(ScoreUI)).GetComponent<ScoreUI>(), ui.ButtonScoresLocal, ui.ButtonScoresGlobal);
        // Restart and Quit use the same GameUI handlers as the pause panel's buttons.
        Make.At(Make.Button("Restart", o, "Restart", ui.ButtonRestart), -120f, -420f);
        Make.At(Make.Button("Quit", o, "Quit", ui.ButtonQuit), 120f, -420f);

        // Left switched on, unlike the panels, with its own audio source and achievement sound.
        GameObject popup = Make.Ui("AchievementPopup", c, typeof(Image), typeof(AudioSource), typeof(AchievementPopupUI));
        popup.GetComponent<AudioSource>().clip = Make.Clip("achievement");
        AchievementPopupUI achievement = ui.achievementPopup = popup.GetComponent<AchievementPopupUI>();
        achievement.background = popup.GetComponent<Image>();
        achievement.icon = Make.Image("AchievementIcon", popup.transform);
        achievement.title = Make.Text("AchievementTitle", popup.transform, "");
        // It slides up from below the screen's bottom edge and back.
        achievement.verticalRange = new Vector2(-620f, -460f);
        achievement.timeMax = 2.5f;
        achievement.timeVertical = new Vector2(0.4f, 0.4f);
        return ui;
    }

    /// <summary>A label and the count next to it; returns the count.</summary>
    static TextMeshProUGUI Stat(string name, string label, Transform parent, float y)
    {
        // The label sits at x −100 and the count at +100 on the same row; only the count is
        // returned, so the caller can update it.
        Make.At(Make.Text(name + "Label", parent, label), -100f, y);
        return Make.At(Make.Text(name + "Count", parent, "0"), 100f, y);
    }

    /// <summary>A tutorial hint: hidden once it scrolls past x -3 or after 30 s.</summary>
    static GameObject Hint(string name, string text, int step)
    {
        // Built at the scene root and then turned into a prefab, so only copies of it ever appear.
        GameObject go = Make.Ui(name, null, typeof(TextMeshProUGUI), typeof(Annotation));
        go.GetComponent<TextMeshProUGUI>().text = text;
        Annotation annotation = go.GetComponent<Annotation>();
        // Step numbers: space and tap are 1, obstacle 2, double jump 3, mango 4 and shield 5. The
        // shield pickup passes 5 again as its annotationStep.
        annotation.step = step;
        annotation.offset = -3f;
        annotation.timeout = 30f;
        return Make.Prefab(go);
    }

    /// <summary>An obstacle prefab: a sphere resting on the ground.</summary>
    static GameObject Obstacle(string name, float radius)
    {
        GameObject go = Make.Object(name, null, typeof(MeshRenderer), typeof(SphereCollider));
        go.GetComponent<MeshRenderer>().sharedMaterial = Make.Material(name);
        SphereCollider sphere = go.GetComponent<SphereCollider>();
        sphere.radius = radius;
        // Raising the centre by the radius puts the sphere's bottom at the object's origin, so a
        // boulder of 0.45 rests on the ground.
        sphere.center = new Vector3(0f, radius, 0f);
        return Make.Prefab(go);
    }

    /// <summary>
    /// A pickup prefab with its fuel and shield values, its own particles and two sounds, and an
    /// optional hint. The shield pickup passes 0 fuel and 5 shield, the mango 3 fuel and no hint
    /// (null, step 0).
    /// </summary>
    static GameObject PickupPrefab(string name, int fuel, float shield, GameObject hint, int hintStep)
    {
        GameObject go = Make.Object(name, null, typeof(MeshRenderer), typeof(SphereCollider), typeof(Pickup));
        go.GetComponent<MeshRenderer>().sharedMaterial = Make.Material(name);
        Pickup pickup = go.GetComponent<Pickup>();
        pickup.oscillationRate = 1f;
        pickup.oscillateRange = new Vector2(-15f, 15f);
        pickup.oscillateRandomness = 0.5f;
        pickup.missedDistance = -1f;
        pickup.fuel = fuel;
        pickup.shield = shield;
        pickup.particles = Particles(name + "Particles", go.transform);
        // Two clips named from the pickup, for example Mango0 and Mango1.
        pickup.sounds = Clips(name, 2);
        pickup.annotation = hint;
        pickup.annotationStep = hintStep;
        return Make.Prefab(go);
    }

    /// <summary>
    /// The caller's depth, reset and cliff values are stored on the entry, and every decoration
    /// gets a rotation range of 0 to 360.
    /// </summary>
    static DecorationEntry Decoration(string name, float depth, float reset, int cliff)
    {
        GameObject go = Make.Object(name, null, typeof(MeshRenderer));
        go.GetComponent<MeshRenderer>().sharedMaterial = Make.Material(name);
        return new DecorationEntry { prefab = Make.Prefab(go), rotation = new Vector2(0f, 360f), depth = depth, reset = reset, cliff = cliff };
    }

    /// <summary>
    /// A renderer child with its own blank material named after it.
    /// </summary>
    static MeshRenderer Renderer(string name, Transform parent)
    {
        MeshRenderer renderer = Make.Object(name, parent, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        renderer.sharedMaterial = Make.Material(name);
        return renderer;
    }

    static ParticleSystem Particles(string name, Transform parent)
    {
        return Make.Object(name, parent, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Names run from 0 to count − 1 after the base name, for example rain0 and rain1 for count 2.
    /// </summary>
    static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            clips[i] = Make.Clip(name + i);
        }
        return clips;
    }
}
