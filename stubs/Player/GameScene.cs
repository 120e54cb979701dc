// Stand-in for the engine's scene files 3DMainGame, Introduction and Credits, and the report
// templates the game scenes share.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static readonly string[] sides = { "Up", "Right", "Down", "Left" };

    static void MainGame()
    {
        Audio();
        GameObject canvas = Canvas("Canvas");
        GameObject roomUI = Obj("RoomUI", canvas);
        MyText problem = Text("Problem", roomUI, "", 60);
        var answers = new System.Collections.Generic.List<MyText>();
        foreach (string side in sides)
        {
            answers.Add(Text("Answer" + side, roomUI, "", 50));
        }
        TimerBar timer = Timer(roomUI);

        GameObject bar = Image("MonsterBar", roomUI).Size(200f, 40f).gameObject;
        MonsterBar monsters = bar.AddComponent<MonsterBar>();
        monsters.canvas = canvas.transform;
        monsters.rect = bar.transform;
        monsters.player = Image("PlayerIcon", bar).transform;
        GameObject cell = Prefab("Cell");
        cell.AddComponent<Image>();
        // Here transform gives the RectTransform directly; in Unity it is typed Transform, and
        // sizeDelta needs GetComponent<RectTransform>() or a cast.
        cell.transform.sizeDelta = new Vector2(19f, 19f);
        monsters.cellPrefab = cell;
        monsters.Set("monster", Image("Monster", bar).transform).Set("cells_container", Obj("Cells", bar).transform)
            .Set("restSize", new Vector2(200f, 40f)).Set("padding", new Vector2(100f, 100f))
            .Set("expansionTime", 0.5f).Set("movementTime", 0.5f)
            .Set("cells_x", new System.Collections.Generic.List<float> { 0f, 19f, 38f, 57f, 76f, 95f, 114f });

        RectTransform pause = Button("Pause", roomUI).At(Screen.width - 70f, Screen.height - 70f).Size(100f, 100f).transform;
        GameObject success = Text("Success", canvas, "Giusto!", 60, false).gameObject;
        GameObject error = Text("Error", canvas, "Sbagliato!", 60, false).gameObject;
        GameObject timeOver = Text("TimeOver", canvas, "Tempo scaduto!", 60, false).gameObject;
        CanvasGroup coin = Group("Coin", canvas, 0f);
        GameObject pauseMenu = Obj("PauseMenu", canvas, false);
        GameObject blackScreen = Image("BlackScreen", canvas).gameObject;
        blackScreen.GetComponent<Image>().color = Color.black;
        blackScreen.AddComponent<Fading>().duration = 0.3f;

        GameObject room = Obj("Room");
        room.AddComponent<AdaptiveMeshScaler>().Set("ratio", new Vector2(16f, 9f));
        Vector3[] targets = { new Vector3(0f, 0f, 3f), new Vector3(3f, 0f, 0f), new Vector3(0f, 0f, -3f), new Vector3(-3f, 0f, 0f) };
        var doors = new System.Collections.Generic.List<Animator>();
        var doorTargets = new System.Collections.Generic.List<Transform>();
        for (int i = 0; i < 4; i++)
        {
            doors.Add(Obj("Door" + sides[i], room).AddComponent<Animator>());
            doorTargets.Add(Obj("Target" + sides[i], room).transform);
            doorTargets[i].localPosition = targets[i];
        }
        GameObject generator = Obj("Generator", room);
        RoomGenerator rooms = generator.AddComponent<RoomGenerator>();
        var slots = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            slots[i] = Obj("Slot", room).transform;
        }
        generator.AddComponent<PotGenerator>().Set("pots_positions", slots)
            .Set("pot_prefabs", new[] { Prefab("Pot"), Prefab("Vase") }).Set("pot_scales", new[] { 1f, 0.8f });

        GameObject playerObj = Obj("Player");
        PlayerMovement player = Walker(playerObj);

        GameObject cameras = Obj("Cameras");
        CameraDetector detector = cameras.AddComponent<CameraDetector>();
        detector.camera169 = Camera("Camera169", cameras);
        detector.camera43 = Camera("Camera43", cameras);

        InputManager input = Obj("InputManager").AddComponent<InputManager>();
        input.pauseButton = pause;
        input.timer = timer;

        GameManager game = Obj("GameManager").AddComponent<GameManager>();
        game.solutions = answers;
        game.doors = doors;
        game.door_targets = doorTargets;
        game.endGameReportPrefab = EndGameReport();
        game.gameOverReportPrefab = GameOverReport();
        game.endLevelReportPrefab = EndLevelReport();
        game.coinPopUp = Popup("CoinPopUp");
        game.coinPopUp.AddComponent<CoinPopUp>();
        game.success = success;
        game.error = error;
        game.timeOver = timeOver;
        game.blackScreen = blackScreen;
        game.monsterBarUI = monsters;
        game.room_ui = roomUI;
        game.room_mesh = room;
        game.player_obj = playerObj;
        game.pauseMenu = pauseMenu;
        game.coin = coin;
        game.timer = timer;
        game.problemStatement = problem;
        game.player = player;
        game.generator = rooms;
        game.Set("correct_answer_color", new Color(0f, 1f, 0f)).Set("wrong_answer_color", new Color(1f, 0f, 0f));
        pause.GetComponent<Button>().onClick.AddListener(() => game.Pause(true));
        PauseMenu(pauseMenu, game);
    }

    static TimerBar Timer(GameObject parent)
    {
        GameObject frame = Image("Timer", parent).Size(600f, 30f).gameObject;
        TimerBar timer = frame.AddComponent<TimerBar>();
        timer.frame = frame.transform;
        timer.bar = Image("Bar", frame).transform;
        timer.flash = Image("Flash", frame).gameObject.AddComponent<Flashing>();
        return timer;
    }

    /// <summary>
    /// The player's walker: the explorer it moves, with its animator, and the shadow that follows.
    /// </summary>
    static PlayerMovement Walker(GameObject parent)
    {
        GameObject explorer = Obj("Explorer", parent);
        explorer.AddComponent<Animator>();
        return parent.AddComponent<PlayerMovement>().Set("player", explorer.transform).Set("shadowPanel", Obj("Shadow", parent).transform)
            .Set("movement_time", 0.1f);
    }

    static Camera Camera(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        // Unity's Material has no parameterless constructor; it needs a shader or another
        // material.
        go.AddComponent<PostEffect>().Sobel = new Material();
        return go.AddComponent<Camera>();
    }

    static void PauseMenu(GameObject pauseMenu, GameManager game)
    {
        InGameOptions options = pauseMenu.AddComponent<InGameOptions>();
        Button("Resume", pauseMenu, () => game.Pause(false));
        Button("MainMenu", pauseMenu, game.MainMenu);
        Button("Options", pauseMenu, options.ToggleOptions);
        options.music = Button("Music", pauseMenu, options.SetMusic);
        options.musicBarred = Image("MusicBarred", options.music.gameObject).gameObject;
        options.sfx = Button("Effects", pauseMenu, options.SetSFX);
        options.sfxBarred = Image("EffectsBarred", options.sfx.gameObject).gameObject;
        options.vibration = Button("Vibration", pauseMenu, options.SetVibration);
        options.vibrationBarred = Image("VibrationBarred", options.vibration.gameObject).gameObject;
        options.Set("positions", new[] { new Vector3(0f, 100f, 0f), new Vector3(0f, 200f, 0f), new Vector3(0f, 300f, 0f) }).Set("open_time", 0.3f);
    }

    static GameObject EndGameReport()
    {
        GameObject report = Popup("EndGameReport");
        EndGameReport end = report.AddComponent<EndGameReport>();
        GameObject panel = Group("Report", report).gameObject;
        GameObject badges = Obj("Badges", panel);
        GameObject rooms = Obj("Rooms", panel);
        GameObject pie = Obj("Pie", panel);
        pie.AddComponent<MeshFilter>();
        pie.AddComponent<MeshRenderer>();
        pie.AddComponent<PieGraph>().radius = 100f;
        end.Set("background", Group("Background", report)).Set("report_panel", panel.GetComponent<CanvasGroup>())
            .Set("score_counter_text", Text("Score", panel)).Set("badge_panel", badges).Set("badges", Badges(badges))
            .Set("room_counter_panel", rooms).Set("room_counter", Text("RoomCount", rooms))
            .Set("menu", Button("MainMenu", panel)).Set("retry", Button("Retry", panel))
            .Set("badge_full", Blank("BadgeFull")).Set("badge_empty", Blank("BadgeEmpty")).Set("fade_duration", 0.1f);
        return report;
    }

    static GameObject GameOverReport()
    {
        GameObject report = Popup("GameOverReport");
        GameObject panel = Group("Report", report).gameObject;
        report.AddComponent<GameOverReport>().Set("game_over_screen", Group("GameOverScreen", report))
            .Set("game_over_text", Text("GameOverText", report, "Game Over").gameObject.AddComponent<CanvasGroup>())
            .Set("report_panel", panel.GetComponent<CanvasGroup>()).Set("score_counter_text", Text("Score", panel))
            .Set("mainMenu", Button("MainMenu", panel)).Set("retry", Button("Retry", panel))
            .Set("black_screen", Image("Black", report)).Set("altGameOverScreen", Blank("AltGameOver")).Set("fade_duration", 0.1f);
        return report;
    }

    static GameObject EndLevelReport()
    {
        GameObject report = Popup("EndLevelReport");
        GameObject panel = Group("Report", report).gameObject;
        GameObject unlocked = Popup("LevelsUnlocked");
        LevelsUnlockedPopup popup = unlocked.AddComponent<LevelsUnlockedPopup>();
        popup.diff_text = Text("Difficulty", unlocked);
        Button("Close", unlocked, popup.Close);
        report.AddComponent<EndLevelReport>().Set("end_level_screen", Group("EndLevelScreen", report))
            .Set("end_level_text", Text("EndLevelText", report, "Livello completato").gameObject.AddComponent<CanvasGroup>())
            .Set("report_panel", panel.GetComponent<CanvasGroup>()).Set("score_counter_text", Text("Score", panel))
            .Set("badges", Badges(panel)).Set("main_menu", Button("MainMenu", panel)).Set("next_level", Button("Next", panel))
            .Set("badge_full", Blank("BadgeFull")).Set("badge_empty", Blank("BadgeEmpty")).Set("monster_near_sprite", Blank("MonsterNear"))
            .Set("UnlockPopUp", unlocked).Set("fade_duration", 0.1f);
        return report;
    }

    static void Introduction()
    {
        Audio();
        GameObject canvas = Canvas("Canvas");
        Text("Story", canvas, "La citta dorme...");
        canvas.AddComponent<Introduction>().Set("loading_screen", Loading(canvas));
    }

    static void Credits()
    {
        Audio();
        GameObject canvas = Canvas("Canvas");
        GameObject panel = Obj("Scroll", canvas);
        Text("Thanks", panel, "Grazie per aver giocato!");
        CanvasGroup skip = Group("Skip", canvas, 0f, false);
        Credits credits = canvas.AddComponent<Credits>().Set("scroll_panel", panel.transform).Set("referenceCanvas", canvas.transform).Set("scroll_speed", 10f);
        credits.jumpPanel = skip;
        Button("Back", skip.gameObject, credits.GoBack);
    }
}
