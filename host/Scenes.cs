/*
 * Builds the two scenes in code. Clear drops the previous scene's registries and adds a camera.
 * BuildLoading makes a fill bar for LoadingScreen. BuildGame creates the managers, audio, menu and
 * HUD, ground and walls, ball, spawns, ten arenas, and the player, arrow and class prefabs. While
 * the game scene is built, Button and the menu wiring fill Clicks, Inputs, Tooltips and Controls,
 * which Program.Use reads to drive controls by name. Private script fields are filled by
 * reflection through Set.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;

/// <summary>
/// The two scenes as Unity's editor would hold them, built object by object, and the wiring of
/// the menu's buttons, sliders, fields and labels.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Arena order is shared: tm._terrains, the flag arrays and the music themes are built in this
    /// order, so index 8 is Volcano in each.
    /// </summary>
    public static readonly string[] Arenas = { "Castle", "Village", "Forest", "Graveyard", "Witch", "Pirate", "Beach", "Ice", "Volcano", "Temple" };
    /// <summary>
    /// Teams and TeamColors line up by index; Program.Name relies on this to turn a colour back
    /// into a team name.
    /// </summary>
    public static readonly string[] Teams = { "Blue", "Red", "Green", "Yellow" };
    public static readonly Color[] TeamColors = { Color.blue, Color.red, Color.green, Color.yellow };

    // What the commands reach in scene 1; empty in scene 0.
    public static Dictionary<string, Action> Clicks = new Dictionary<string, Action>();
    public static Dictionary<string, Action<string>> Inputs = new Dictionary<string, Action<string>>();
    public static Dictionary<string, Tooltip> Tooltips = new Dictionary<string, Tooltip>();
    /// <summary>
    /// Pairs each usable name with its object so Use can check visibility; unlike the dictionaries
    /// it can hold one name twice.
    /// </summary>
    public static List<(string, GameObject)> Controls = new List<(string, GameObject)>();
    /// <summary>
    /// Set early in BuildGame and reset by Clear; null marks the loading scene, and Show then skips
    /// the game state.
    /// </summary>
    public static GameManager Game;

    /// <summary>
    /// With worldPositionStays false the new object keeps its identity local transform, so it
    /// starts at its parent's position.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The world position is set after parenting, so callers pass world coordinates even for
    /// children; the arena roots sit at the origin, so there the two agree.
    /// </summary>
    static GameObject At(string name, Transform parent, Vector3 world, params Type[] types)
    {
        GameObject go = Make(name, parent, types);
        go.transform.position = world;
        return go;
    }

    static GameObject Ui(string name, Transform parent) => Make(name, parent, typeof(RectTransform));

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Registers the click under the button's name, replacing any earlier action with that name,
    /// and adds the object to Controls so Use can find it.
    /// </summary>
    static RectTransform Button(string name, Transform parent, string label, Action onClick)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Button>();
        Label(name + "Label", go.transform, label);
        Clicks[name] = onClick;
        Controls.Add((name, go));
        return (RectTransform)go.transform;
    }

    static T Collider<T>(GameObject go, Vector3 center, bool trigger) where T : Collider
    {
        T collider = go.AddComponent<T>();
        collider.center = center;
        collider.isTrigger = trigger;
        return collider;
    }

    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = Collider<BoxCollider>(go, center, trigger);
        box.size = size;
        return box;
    }

    // Fields the editor fills that the scripts keep private.
    static void Set(object target, string field, object value)
    {
        // Instance fields are found whether public or not; a misspelled name makes GetField return
        // null and the call throw NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static void Camera()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera));
        // Unity's Camera.main looks for a camera by this tag.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 20, -15);
    }

    /// <summary>
    /// Builders call this first, so the previous scene's controls can't be reached while the new
    /// one builds; fresh collections are made rather than the old ones emptied.
    /// </summary>
    static void Clear()
    {
        Clicks = new Dictionary<string, Action>();
        Inputs = new Dictionary<string, Action<string>>();
        Tooltips = new Dictionary<string, Tooltip>();
        Controls = new List<(string, GameObject)>();
        Game = null;
        Camera();
    }

    public static void BuildLoading()
    {
        // The loading scene registers no controls, so every menu command there gets the no-control
        // error.
        Clear();
        GameObject canvas = Ui("Canvas", null);
        Image fillBar = Ui("FillBar", canvas.transform).AddComponent<Image>();
        Set(new GameObject("LoadingScreen").AddComponent<LoadingScreen>(), "_fillBar", fillBar);
    }

    public static void BuildGame()
    {
        Clear();
        // This EventSystem is handed to UIManager in BuildUi.
        EventSystem eventSystem = new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();

        GameObject managers = new GameObject("GameManager");
        GameManager gm = managers.AddComponent<GameManager>();
        InputManager im = managers.AddComponent<InputManager>();
        TerrainManager tm = managers.AddComponent<TerrainManager>();
        managers.AddComponent<SaveCustomizedSkin>();
        Game = gm;
        gm._terrainManager = tm;
        // Colour is a struct, so the clone is a separate table: changes the game makes to its
        // colours don't alter TeamColors, which Program.Name compares against.
        gm._teamColors = (Color[])TeamColors.Clone();
        gm._players = new GameObject[4];
        gm._scores = new int[4];
        gm._scoresPerClass = new Vector4[4];

        BuildAudio(gm);
        BuildUi(gm, im, eventSystem);

        // Centre y -0.5 with height 1 puts the ground's top at y 0, the height of the spawns.
        Box(new GameObject("Ground"), new Vector3(0, -0.5f, 0), new Vector3(40, 1, 40), false);
        foreach (Vector3 side in Sides)
        {
            // Walls along the goal line, open only at the goal mouth that the blocker closes.
            Vector3 across = new Vector3(Math.Abs(side.z), 0, Math.Abs(side.x));
            foreach (int end in new[] { -1, 1 })
            {
                // For side right, across is (0,0,1): the walls sit at (10.5,0,±6.5) with size
                // (1,4,9), covering z 2 to 11 and -11 to -2 and leaving a 4-wide gap from -2 to 2
                // that the 1 by 2 by 4 blocker in BuildArenas fills.
                Box(At("Wall", null, side * 10.5f + across * end * 6.5f), new Vector3(0, 2, 0), new Vector3(Math.Abs(side.x), 4, Math.Abs(side.z)) + across * 9, false);
            }
        }

        GameObject ball = At("Ball", null, new Vector3(0, 0.5f, 0), typeof(Rigidbody), typeof(BallTouch));
        ball.tag = "Ball";
        ball.GetComponent<Rigidbody>().drag = 0.5f;
        // The sphere collider is on a child; Arrow looks BallTouch up with GetComponentInParent,
        // so a hit on this child still records the shooter.
        Collider<SphereCollider>(Make("BallCollider", ball.transform), Vector3.zero, false);

        gm._playerSpawns = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Even i gives x -4 and i below 2 gives z -4, so spawns 1 to 4 are (-4,-4), (4,-4),
            // (-4,4) and (4,4).
            gm._playerSpawns[i] = At("Spawn" + (i + 1), null, new Vector3(i % 2 == 0 ? -4 : 4, 0, i < 2 ? -4 : 4));
        }

        BuildArenas(gm, tm);

        GameObject leaderLight = At("LeaderLight", null, new Vector3(0, 8, 0), typeof(Light), typeof(FirstPlayerLight));
        // Both leader objects carry FirstPlayerLight; only the light sets _isLight, while the flat
        // marker at y 0.01 leaves it unset.
        leaderLight.GetComponent<FirstPlayerLight>()._isLight = true;
        GameObject leaderMarker = At("LeaderMarker", null, new Vector3(0, 0.01f, 0), typeof(MeshRenderer), typeof(FirstPlayerLight));
        leaderMarker.GetComponent<MeshRenderer>().sharedMaterial = new Material("LeaderMarker");

        // BuildPlayer also makes the arrow prefab that the player template points at.
        im._playersPrefab = BuildPlayer(gm);
        gm._classes = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // Models are made for enum values 0 to 3 and named by the enum, so gm._classes[i]
            // holds the model for _Class value i.
            gm._classes[i] = BuildClass(((PlayerControls._Class)i).ToString(), (PlayerControls._Class)i);
        }
    }

    static void BuildAudio(GameManager gm)
    {
        GameObject audio = new GameObject("AudioManager");
        AudioManager am = audio.AddComponent<AudioManager>();
        gm._audioManager = am;
        am._soundSource = Make("SoundSource", audio.transform).AddComponent<AudioSource>();
        am._musicSource = Make("MusicSource", audio.transform).AddComponent<AudioSource>();
        // Only the music source loops; PlaySound swaps single clips into the sound source.
        am._musicSource.loop = true;
        am._timeLeftSound = new AudioClip("TimeLeft", 2);
        am._bombEndChronoSound = new AudioClip("BombEndChrono", 5);
        am._startGameSound = new AudioClip("StartGame", 3);
        am._endOfGameSound = new AudioClip("EndOfGame", 2);
        am._goalSound = new AudioClip("Goal", 0.5f);
        // One theme per arena, named after it plus 'Theme', in Arenas order so theme index matches
        // terrain index.
        am._mapThemes = Array.ConvertAll(Arenas, arena => new AudioClip(arena + "Theme", 120));
    }

    static void BuildUi(GameManager gm, InputManager im, EventSystem eventSystem)
    {
        // UIManager sits on the canvas and gets its managers and EventSystem before any control
        // that calls it is wired.
        Transform canvas = Ui("Canvas", null).transform;
        UIManager ui = canvas.gameObject.AddComponent<UIManager>();
        gm._uiManager = ui;
        ui._gameManager = gm;
        ui._inputManager = im;
        ui._eventSystem = eventSystem;

        RectTransform menu = (RectTransform)Ui("MainMenu", canvas).transform;
        ui._mainMenu = menu;
        Text modeText = Label("ModeText", menu, "Rumble");
        Text classModeText = Label("ClassModeText", menu, "Free");
        Text timeSetText = Label("TimeSetText", menu, "60");
        Text timeText = Label("TimeText", menu, "Time: 60 seconds");
        Text mapText = Label("MapText", menu, "Castle");
        ui._timerSetText = timeSetText;
        Button("ModePrevious", menu, "<", () => ui.PreviousGameModeText(modeText));
        Button("ModeNext", menu, ">", () => ui.NextGameModeText(modeText));
        Button("ClassModePrevious", menu, "<", () => ui.PreviousClassModeText(classModeText));
        Button("ClassModeNext", menu, ">", () => ui.NextClassModeText(classModeText));
        // The label changes first, then SetTimeFromText runs with no argument; _timerSetText above
        // points at this same label.
        Button("TimePrevious", menu, "<", () => { ui.PrevioustTimeText(timeSetText); ui.SetTimeFromText(); });
        Button("TimeNext", menu, ">", () => { ui.NextTimeText(timeSetText); ui.SetTimeFromText(); });
        // The arena changes before SetMapText runs, so the label shows the new arena.
        Button("MapPrevious", menu, "<", () => { gm._terrainManager.PreviousArena(); ui.SetMapText(mapText); });
        Button("MapNext", menu, ">", () => { gm._terrainManager.NextArena(); ui.SetMapText(mapText); });
        // Play applies the mode written in the mode label, then closes the menu; the HUD's Menu
        // button reopens it and focuses this button.
        RectTransform play = Button("Play", menu, "Play", () => { ui.SetGameModeFromString(modeText); ui.ClosePanel(menu); });
        Button("Quit", menu, "Quit", gm.QuitGame);

        GameObject slider = Ui("TimerSlider", menu);
        ui._timerSlider = slider.AddComponent<Slider>();
        ui._timerSlider.value = 2;
        Controls.Add(("TimerSlider", slider));
        // 'slide TimerSlider 3' sets the slider to 3, then applies it to the timer and to the time
        // label; text that isn't a number throws inside Use and is reported.
        Inputs["TimerSlider"] = value => { ui._timerSlider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); ui.SetTimeFromSlider(); ui.SetAnyTimeTextFromSlider(timeText); };

        GameObject dropdown = Ui("ModeDropdown", menu);
        ui._gameModeDropdown = dropdown.AddComponent<Dropdown>();
        ui._gameModeDropdown.captionText = Label("ModeDropdownCaption", dropdown.transform, "Rumble");
        Controls.Add(("ModeDropdown", dropdown));
        // 'pick ModeDropdown X' writes X into the caption before UIManager reads the mode from the
        // dropdown, so the option arrives as caption text, not an index.
        Inputs["ModeDropdown"] = option => { ui._gameModeDropdown.captionText.text = option; ui.SetGameModeFromDropdown(ui._gameModeDropdown); };

        ui._inputPlayerNames = new InputField[4];
        for (int i = 0; i < 4; i++)
        {
            // slot copies i for the closure; the loop variable itself would be 4 when a name is
            // typed and would index past the array.
            int slot = i;
            ui._inputPlayerNames[i] = Ui("PlayerName" + (i + 1), menu).AddComponent<InputField>();
            Controls.Add(("PlayerName" + (i + 1), ui._inputPlayerNames[i].gameObject));
            // 'type PlayerName2 Ann' fills field index 1 and then tells GameManager to take that
            // slot's name.
            Inputs["PlayerName" + (i + 1)] = name => { ui._inputPlayerNames[slot].text = name; gm.ChangePlayerNames(slot); };
        }

        RectTransform tooltip = (RectTransform)Ui("TooltipPanel", canvas).transform;
        Label("TooltipText", tooltip, "");
        tooltip.gameObject.SetActive(false);
        ui._tooltip = tooltip;
        // Only the mode and class mode labels get hints; they join Controls under their object
        // names, ModeText and ClassModeText, so hover needs them visible.
        foreach (Text label in new[] { modeText, classModeText })
        {
            Tooltip hint = label.gameObject.AddComponent<Tooltip>();
            hint._tooltip = tooltip;
            Tooltips[label.name] = hint;
            Controls.Add((label.name, label.gameObject));
        }

        RectTransform igMenu = (RectTransform)Ui("IgMenu", canvas).transform;
        Label("IgMenuTitle", igMenu, "Pause");
        // The HUD's Pause button toggles this hidden panel.
        igMenu.gameObject.SetActive(false);
        ui._igMenu = igMenu;

        Transform hud = Ui("Hud", canvas).transform;
        ui._timerText = Label("TimerText", hud, "60");
        // Toggles the main menu, resyncs the mode label from the current game mode and moves focus
        // to Play.
        Button("Menu", hud, "Menu", () => { ui.OpenClosePanel(menu); ui.SetTextFromGameMode(modeText); ui.SetUIFocus(play); });
        Button("Pause", hud, "Pause", () => ui.OpenClosePanel(igMenu));
        ui._scoreTexts = new Text[4];
        for (int i = 0; i < 4; i++)
        {
            // Each score label is a child of its own ScoreBox image.
            ui._scoreTexts[i] = Label("ScoreText" + (i + 1), Ui("ScoreBox" + (i + 1), hud).AddComponent<Image>().transform, "Score");
        }

        ui._controllerRequired = (RectTransform)Ui("ControllerRequired", canvas).transform;
        // This panel is left active, unlike the tooltip, pause, start timer, banner and end recap
        // panels.
        Label("ControllerRequiredText", ui._controllerRequired, "Controller required");

        ui._startTimerPanel = (RectTransform)Ui("StartTimerPanel", canvas).transform;
        ui._startTimerSprite = Ui("StartTimerSprite", ui._startTimerPanel).AddComponent<Image>();
        ui._startTimerText = Label("StartTimerText", ui._startTimerPanel, "");
        ui._startTimerSprites = new Sprite[4];
        for (int i = 0; i < 4; i++)
        {
            ui._startTimerSprites[i] = new Sprite { name = i.ToString() };
        }
        ui._startTimerPanel.gameObject.SetActive(false);

        GameObject banner = Ui("ScoringBanner", canvas);
        banner.AddComponent<Image>();
        ui._scoringPlayer = Label("ScoringPlayer", banner.transform, "");
        banner.SetActive(false);

        // The live recap stays visible; the end recap starts hidden, so its Restart and Quit can't
        // be used until it is shown.
        ui._liveScoreRecap = BuildRecap("LiveScoreRecap", canvas, gm, null);
        ui._scoreRecap = BuildRecap("ScoreRecap", canvas, gm, ui);
        ui._scoreRecap.gameObject.SetActive(false);
    }

    // The live recap has no UIManager to close it; the end recap's buttons close it and quit.
    static ScoreRecap BuildRecap(string name, Transform canvas, GameManager gm, UIManager ui)
    {
        // A null ui selects the live layout: no title, label row, per-class scores or buttons.
        bool live = ui == null;
        GameObject go = Ui(name, canvas);
        go.AddComponent<Image>();
        ScoreRecap recap = go.AddComponent<ScoreRecap>();
        recap._gameManager = gm;
        recap._isLive = live;
        recap._players = new RectTransform[4];
        Text[] names = new Text[4], scores = new Text[4];
        Text[][] perClass = new Text[4][];
        if (!live)
        {
            recap._title = (RectTransform)Label("Title", go.transform, "Score Recap").transform;
            recap._labels = (RectTransform)Label("Labels", go.transform, "Player Score Hunter Mage Rogue Warrior").transform;
        }
        for (int i = 0; i < 4; i++)
        {
            // Row names carry the recap name and number, such as ScoreRecapRow3, since the Name
            // and Score labels repeat in every row.
            GameObject row = Ui(name + "Row" + (i + 1), go.transform);
            row.AddComponent<Image>().color = TeamColors[i];
            recap._players[i] = (RectTransform)row.transform;
            if (live)
            {
                // Live rows create Score before Name and end rows the reverse, so their child
                // order differs.
                scores[i] = Label("Score", row.transform, "0");
                names[i] = Label("Name", row.transform, Teams[i]);
            }
            else
            {
                names[i] = Label("Name", row.transform, Teams[i]);
                names[i].color = TeamColors[i];
                scores[i] = Label("Score", row.transform, "0");
                // One label per class in the header, each starting at 0; live rows leave
                // perClass[i] null, so the live recap's per-class fields end up null.
                perClass[i] = Array.ConvertAll(new[] { "Hunter", "Mage", "Rogue", "Warrior" }, c => Label(c, row.transform, "0"));
            }
        }
        if (!live)
        {
            // Restart only closes the recap through the captured ui, which is non-null in this
            // branch.
            recap._restart = Button("Restart", go.transform, "Restart", () => ui.ClosePanel((RectTransform)recap.transform));
            // Shares the name Quit with the menu button; both run gm.QuitGame, and Controls holds
            // two entries under that name.
            recap._quit = Button("Quit", go.transform, "Quit", gm.QuitGame);
        }
        (recap._player1Name, recap._player2Name, recap._player3Name, recap._player4Name) = (names[0], names[1], names[2], names[3]);
        (recap._player1Score, recap._player2Score, recap._player3Score, recap._player4Score) = (scores[0], scores[1], scores[2], scores[3]);
        (recap._player1ScoresPerClass, recap._player2ScoresPerClass, recap._player3ScoresPerClass, recap._player4ScoresPerClass) = (perClass[0], perClass[1], perClass[2], perClass[3]);
        return recap;
    }

    static readonly Vector3[] Sides = { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward };

    // Goals on the four sides: claim zone, flag, light, doors, blocker, goal volume and hint.
    static void BuildArenas(GameManager gm, TerrainManager tm)
    {
        tm._baseGoalColor = Color.white;
        tm._maxTerrainIndex = Arenas.Length;
        tm._terrains = new GameObject[Arenas.Length];
        GameObject[][] flags = new GameObject[Arenas.Length][];
        for (int a = 0; a < Arenas.Length; a++)
        {
            GameObject arena = new GameObject(Arenas[a]);
            tm._terrains[a] = arena;
            flags[a] = new GameObject[4];
            for (int g = 0; g < 4; g++)
            {
                Vector3 side = Sides[g];
                Vector3 across = new Vector3(Math.Abs(side.z), 0, Math.Abs(side.x));
                // For side right, across is (0,0,1) and Size(2) is (2,2,4): depth along the side
                // axis, 2 high, 4 wide to match the wall gap.
                Vector3 Size(float along) => new Vector3(Math.Abs(side.x) * along, 2, Math.Abs(side.z) * along) + across * 4;
                // The goal root, 9 out from the centre, holds the claim trigger; its
                // TerrainTrigger is what Show lists per goal.
                GameObject goal = At("Goal" + (g + 1), arena.transform, side * 9, typeof(TerrainTrigger));
                Box(goal, new Vector3(0, 1, 0), Size(2), true);
                // The flag arrays hold the goal objects, each with its Flag as a child.
                flags[a][g] = goal;
                // Sits 10.5 out, 2.5 to the side and 3 up; materials are named arena, 'Flag' and
                // goal number, as in CastleFlag1.
                GameObject flag = At("Flag", goal.transform, side * 10.5f + across * 2.5f + new Vector3(0, 3, 0), typeof(MeshRenderer));
                flag.tag = "Flag";
                flag.GetComponent<MeshRenderer>().sharedMaterial = new Material(Arenas[a] + "Flag" + (g + 1));
                // Lights start off; Show reports each with its colour and on or off.
                At("GoalLight", goal.transform, side * 10 + new Vector3(0, 3, 0), typeof(Light)).GetComponent<Light>().enabled = false;
                At("Doors", goal.transform, side * 10.5f, typeof(Animator));
                GameObject blocker = At("Blocker", goal.transform, side * 10.5f);
                // A solid box 1 deep and 4 wide on the wall line at 10.5, closing the gap between
                // the two walls.
                goal.GetComponent<TerrainTrigger>()._myGoalBlocker = Box(blocker, new Vector3(0, 1, 0), Size(1), false);
                // The goal volume at 12 lies behind the wall line, reached through the goal mouth.
                GameObject volume = At("GoalVolume", goal.transform, side * 12, typeof(GoalTrigger));
                Box(volume, new Vector3(0, 1, 0), Size(2), true);
                volume.GetComponent<GoalTrigger>()._celebration = true;
                Make("Confetti", volume.transform, typeof(ParticleSystem));
                At("Tutorial", goal.transform, side * 9 + new Vector3(0, 2.5f, 0), typeof(Tutorial), typeof(TextMesh));
            }
        }
        (tm._castleFlags, tm._villageFlags, tm._forestFlags, tm._graveyardFlags, tm._witchFlags) = (flags[0], flags[1], flags[2], flags[3], flags[4]);
        (tm._pirateFlag, tm._beachFlags, tm._iceFlags, tm._volcanoFlags, tm._templeFlags) = (flags[5], flags[6], flags[7], flags[8], flags[9]);

        // Index 8 is Volcano; the crater sits at (0,0,6), scaled 3 by 1 by 3, so its unit trigger
        // box covers 3 by 3 on the ground.
        GameObject crater = At("VolcanoExplosion", tm._terrains[8].transform, new Vector3(0, 0, 6), typeof(VolcanoExplosion), typeof(ParticleSystem));
        crater.transform.localScale = new Vector3(3, 1, 3);
        Box(crater, new Vector3(0, 0.5f, 0), Vector3.one, true);
        crater.GetComponent<VolcanoExplosion>()._explosionForce = 1000;
    }

    static GameObject BuildPlayer(GameManager gm)
    {
        GameObject arrow = new GameObject("Arrow", typeof(Arrow), typeof(Rigidbody));
        arrow.GetComponent<Rigidbody>().mass = 10;
        arrow.GetComponent<Rigidbody>().useGravity = false;
        Box(arrow, Vector3.zero, new Vector3(0.2f, 0.2f, 1), false);
        Make("ArrowTrail", arrow.transform, typeof(TrailRenderer));
        // The arrow becomes a prefab before the player is made, so the player template can hold it
        // in _arrow.
        Engine.MakePrefab(arrow);

        GameObject player = new GameObject("Player", typeof(PlayerControls), typeof(Rigidbody), typeof(ConstantForce));
        player.tag = "Player";
        player.GetComponent<Rigidbody>().drag = 5;
        player.GetComponent<ConstantForce>().force = new Vector3(0, -100, 0);
        Collider<CapsuleCollider>(player, new Vector3(0, 1, 0), false);
        // Both colliders are centred at (0,1,0) on the player's own object, where Arrow's
        // GetComponent looks for PlayerControls.
        Box(player, new Vector3(0, 1, 0), new Vector3(0.8f, 1.8f, 0.8f), false);
        PlayerControls pc = player.GetComponent<PlayerControls>();
        pc._arrow = arrow;
        pc._arrowMass = 2;
        Make("Marker", player.transform, typeof(SpriteRenderer));
        // Placed by world position while the template is at the origin, so 2.5 above its feet; the
        // name tag below sits at 3.
        pc._readyButton = At("ReadyButton", player.transform, new Vector3(0, 2.5f, 0), typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        LineRenderer aimLine = Make("AimLine", player.transform, typeof(LineRenderer)).GetComponent<LineRenderer>();
        aimLine.enabled = false;
        aimLine.startWidth = aimLine.endWidth = 0.25f;
        pc._stunedFX = Make("StunedFX", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        pc._changeClassFX = Make("ChangeClassFX", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        pc._scoringFX = Make("ScoringFX", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        pc._brokenHeartFX = Make("BrokenHeartFX", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        pc._heartFX = Make("HeartFX", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        At("NameTag", player.transform, new Vector3(0, 3, 0), typeof(NameLookAt), typeof(TextMesh)).GetComponent<NameLookAt>()._isColored = true;
        Engine.MakePrefab(player);
        return player;
    }

    // A class model: three heads, three materials, two weapons in each hand, and its special effect.
    static Transform BuildClass(string name, PlayerControls._Class playerClass)
    {
        GameObject model = new GameObject(name, typeof(Animator), typeof(AudioSource), typeof(CharacterCustomisation));
        model.tag = "Model";
        // Each class model plays its own special clip from this source.
        model.GetComponent<AudioSource>().clip = new AudioClip(name + "Special", 0.5f);
        CharacterCustomisation custom = model.GetComponent<CharacterCustomisation>();
        custom._class = playerClass;
        custom._bodyRenderer = Make("Body", model.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        custom._materials = new Material[3];
        custom._heads = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            custom._materials[i] = new Material(name + "Skin" + (i + 1));
            // Each class gets three materials and three heads, numbered 1 to 3 after the class
            // name.
            custom._heads[i] = Make(name + "Head" + (i + 1), model.transform);
        }
        custom._rightHandWeapons = new[] { Make(name + "RightWeapon1", model.transform), Make(name + "RightWeapon2", model.transform) };
        custom._leftHandWeapons = new[] { Make(name + "LeftWeapon1", model.transform), Make(name + "LeftWeapon2", model.transform) };
        // The effect, customisation camera and the Rogue's trail all start inactive.
        Make("SpecialFX", model.transform, typeof(ParticleSystem)).SetActive(false);
        Make("CustomisationCamera", model.transform, typeof(Camera)).SetActive(false);
        if (playerClass == PlayerControls._Class.Rogue)
        {
            Make("Trail", model.transform, typeof(TrailRenderer)).SetActive(false);
        }
        Engine.MakePrefab(model);
        // Each model is a prefab; only its transform is kept in gm._classes.
        return model.transform;
    }
}
