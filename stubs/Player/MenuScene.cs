// Stand-in for the engine's scene file MainMenu: the objects that MainMenu's fields and the menu
// screens' scripts name, each button with the listener the scene holds for it.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    public static void Register()
    {
        // Here scenes are bound to names in code; Unity loads them by name from the scenes listed
        // in the build settings.
        Engine.RegisterScene("MainMenu", MainMenu);
        Engine.RegisterScene("Introduction", Introduction);
        Engine.RegisterScene("3DMainGame", MainGame);
        Engine.RegisterScene("Credits", Credits);
        Engine.RegisterScene("Intermission", Intermission);
        Engine.RegisterScene("Boss", Boss);
    }

    static void MainMenu()
    {
        Audio();
        Obj("Camera").AddComponent<Camera>();
        GameObject canvas = Canvas("Canvas");
        var menu = Obj("MainMenu").AddComponent<MainMenu>();
        menu.fadeTime = 0.1f;

        CanvasGroup background = Group("Background", canvas);
        background.gameObject.AddComponent<AdaptiveSizeFitter>().Set("ratio", new Vector2(16f, 9f));
        menu.background = background;
        menu.logo_wide = Image("Logo", background.gameObject).gameObject;
        menu.logo_wide.AddComponent<AutoResize>().Set("ratio", new Vector2(16f, 10f)).Set("multiplier", 0.9f);

        // The intro: the studio logo, then the gem cracking with its fragments, flare and white flash.
        menu.logoIntro = Image("LogoIntro", canvas, false).gameObject;
        Animator ratio = menu.logoIntro.AddComponent<Animator>();
        ratio.AddState("Detect", 0f, null, new DetectScreenRatio());
        foreach (string r in new[] { "169", "1610", "43", "21" })
        {
            ratio.AddState("Ratio" + r);
            ratio.AddTransition(r, "Ratio" + r);
        }
        menu.NGLogo = Group("StudioLogo", menu.logoIntro, 1f, false);
        menu.fragments = Group("Fragments", menu.logoIntro, 1f, false);
        menu.flare = Group("Flare", menu.logoIntro, 0f);
        menu.white = Group("White", canvas, 0f);

        menu.startScreen = Obj("StartScreen", canvas);
        Button("Play", menu.startScreen, menu.Play);
        Button("Options", menu.startScreen, () => menu.Options(true));
        menu.exitButton = Button("Exit", menu.startScreen, menu.Exit).gameObject;

        menu.modeMenu = Obj("ModeMenu", canvas, false);
        Button("Story", menu.modeMenu, menu.Story);
        Button("Endless", menu.modeMenu, menu.Endless);
        Button("Exercise", menu.modeMenu, menu.ExerciseMode);
        Button("Homework", menu.modeMenu, menu.Homework);
        Back(menu.modeMenu, menu.startScreen);

        menu.altModeMenu = Obj("AltModeMenu", canvas, false);
        Button("Exercise", menu.altModeMenu, menu.ExerciseMode);
        Button("Homework", menu.altModeMenu, menu.Homework);
        Back(menu.altModeMenu, menu.startScreen);

        menu.diffMenu = Obj("DiffMenu", canvas, false);
        DiffMenu diff = menu.diffMenu.AddComponent<DiffMenu>();
        diff.mainMenu = menu;
        diff.easyButton = Button("Easy", menu.diffMenu);
        diff.mediumButton = Button("Medium", menu.diffMenu);
        diff.hardButton = Button("Hard", menu.diffMenu);
        Back(menu.diffMenu, menu.modeMenu, true);

        menu.exerciseMenu = Obj("ExerciseMenu", canvas, false);
        ExerciseMenu exercise = menu.exerciseMenu.AddComponent<ExerciseMenu>();
        exercise.mainMenu = menu;
        exercise.selected_color = new Color(1f, 0.8f, 0f);
        exercise.selected_icon_color = Color.black;
        exercise.default_color = new Color(0.3f, 0.3f, 0.3f);
        exercise.default_icon_color = Color.white;
        exercise.buttons = new[]
        {
            Button("Sum", menu.exerciseMenu, exercise.ToggleSum).GetComponent<Image>(),
            Button("Diff", menu.exerciseMenu, exercise.ToggleDiff).GetComponent<Image>(),
            Button("Mult", menu.exerciseMenu, exercise.ToggleMult).GetComponent<Image>(),
            Button("Div", menu.exerciseMenu, exercise.ToggleDiv).GetComponent<Image>()
        };
        string[] signs = { "+", "-", "x", ":" };
        exercise.icons = new MyText[4];
        for (int i = 0; i < 4; i++)
        {
            exercise.icons[i] = Text("Icon", exercise.buttons[i].gameObject, signs[i]);
        }
        exercise.forward = Button("Forward", menu.exerciseMenu, exercise.Forward);
        Back(menu.exerciseMenu, menu.modeMenu, false, menu.altModeMenu);

        menu.storyMenu = Obj("StoryMenu", canvas, false);
        StoryMenu story = menu.storyMenu.AddComponent<StoryMenu>();
        story.mainMenu = menu;
        story.coinCounter = Text("Coins", menu.storyMenu);
        story.storyBoard = Obj("StoryBoard", menu.storyMenu).AddComponent<AutoGridLayout>().Size(1500f, 400f).Set("m_Row", 1).transform;
        story.storyElementBase = StoryTile();
        Back(menu.storyMenu, menu.modeMenu, true);

        menu.loginScreen = Obj("LoginScreen", canvas, false);
        menu.userInput = Input("User", menu.loginScreen);
        menu.passwordInput = Input("Password", menu.loginScreen);
        Button("Login", menu.loginScreen, menu.LoginForm);
        Back(menu.loginScreen, menu.modeMenu, true);

        menu.userMenu = Obj("UserMenu", canvas, false);
        UserMenu users = menu.userMenu.AddComponent<UserMenu>();
        users.mainMenu = menu;
        users.contentPanel = Obj("Users", menu.userMenu).transform;
        users.user_element_base = UserRow();
        users.leftArrow = Button("Left", menu.userMenu, () => users.ChangeView(true)).gameObject;
        users.rightArrow = Button("Right", menu.userMenu, () => users.ChangeView(false)).gameObject;
        users.removeIndicator = Image("Removing", Button("Remove", menu.userMenu, users.Remove).gameObject).gameObject;
        Button("Add", menu.userMenu, users.Add);
        users.noUsersMessage = Text("NoUsers", menu.userMenu, "Nessun utente").gameObject;
        Back(menu.userMenu, menu.startScreen, true);

        menu.classSelectScreen = Selection("ClassSelect", canvas, menu, menu.GetLessons);
        Back(menu.classSelectScreen, menu.modeMenu, false, menu.altModeMenu);
        menu.lessonSelectScreen = Selection("LessonSelect", canvas, menu, menu.GetExercises);
        Back(menu.lessonSelectScreen, menu.classSelectScreen);

        menu.optionsMenu = Obj("OptionsMenu", canvas, false);
        OptionsMenu options = menu.optionsMenu.AddComponent<OptionsMenu>();
        options.mainMenu = menu;
        options.music = Button("Music", menu.optionsMenu, options.SetMusic);
        options.musicBarred = Image("MusicBarred", options.music.gameObject).gameObject;
        options.sfx = Button("Effects", menu.optionsMenu, options.SetSFX);
        options.sfxBarred = Image("EffectsBarred", options.sfx.gameObject).gameObject;
        options.vibration = Button("Vibration", menu.optionsMenu, options.SetVibration);
        options.vibrationBarred = Image("VibrationBarred", options.vibration.gameObject).gameObject;
        options.credits = Button("Credits", menu.optionsMenu, options.Credits).gameObject;
        Button("Users", menu.optionsMenu, options.Users);
        Button("Privacy", menu.optionsMenu, options.Privacy);
        options.limButton = Button("LIM", menu.optionsMenu, options.ActivateLIM);
        options.limButtonText = Text("Label", options.limButton.gameObject);
        Back(menu.optionsMenu, menu.startScreen);
        options.LIMScreen = LimScreen(canvas, menu);
        Back(options.LIMScreen, menu.optionsMenu);

        menu.popUpPrefab = PopUp();
        menu.loadingScreen = Loading(canvas);
    }

    static GameObject StoryTile()
    {
        GameObject tile = Prefab("Level");
        Button play = Button("Play", tile);
        tile.AddComponent<StoryElement>()
            .Set("playImage", Image("PlayImage", tile).gameObject)
            .Set("lockedImage", Image("Locked", tile).gameObject)
            .Set("playButton", play)
            .Set("text", Text("Title", play.gameObject))
            .Set("coins", Badges(tile))
            .Set("fullCoin", Blank("Coin"));
        return tile;
    }

    static GameObject UserRow()
    {
        GameObject row = Prefab("User");
        UserElement element = row.AddComponent<UserElement>();
        element.Set("name", Text("Name", Button("Select", row, element.Select).gameObject));
        return row;
    }

    /// <summary>
    /// A class or lesson list: three rows at a time, a scroll cursor, Up and Down, and Select.
    /// </summary>
    static GameObject Selection(string name, GameObject canvas, MainMenu menu, UnityEngine.Events.UnityAction select)
    {
        GameObject screen = Obj(name, canvas, false);
        SelectionMenu selection = screen.AddComponent<SelectionMenu>();
        selection.mainMenu = menu;
        selection.contentPanel = Obj("Rows", screen).transform;
        GameObject row = Prefab("Row");
        SelectionMenuElement element = row.AddComponent<SelectionMenuElement>();
        element.Set("bkg", row.AddComponent<Image>()).Set("element_name", Text("Name", Button("Choose", row, element.Select).gameObject));
        element.selected_color = new Color(1f, 0.8f, 0f);
        element.normal_color = Color.white;
        selection.baseElement = row;
        GameObject field = Image("ScrollField", screen).Size(20f, 300f).gameObject;
        selection.Set("cursor_field", field.transform).Set("cursor", Image("Cursor", field).transform).Set("cursor_min_h", 30f);
        Button("Up", screen, () => selection.ChangeView(true));
        Button("Down", screen, () => selection.ChangeView(false));
        selection.selectButton = Button("Select", screen, select);
        return screen;
    }

    /// <summary>
    /// The whiteboard-licence screen: the scrolling disclaimer, the login form and the result windows.
    /// </summary>
    static GameObject LimScreen(GameObject canvas, MainMenu menu)
    {
        GameObject screen = Obj("LIMScreen", canvas, false);
        LIMActivationScreen lim = screen.AddComponent<LIMActivationScreen>();
        lim.mainMenu = menu;
        lim.disclaimer = Obj("Disclaimer", screen);
        GameObject mask = Image("Mask", lim.disclaimer).Size(1200f, 600f).gameObject;
        lim.disclaimerContent = Obj("Content", mask).AddComponent<VerticalLayoutGroup>().Size(1200f, 1500f);
        lim.disclaimerContent.gameObject.AddComponent<ContentSizeFitter>();
        Text("Text", lim.disclaimerContent.gameObject, "La licenza LIM si attiva con un account docente").gameObject.AddComponent<ContentSizeFitter>();
        ScrollView scroll = lim.disclaimer.AddComponent<ScrollView>();
        scroll.mask = mask.transform;
        scroll.content = lim.disclaimerContent.transform;
        Button("Forward", lim.disclaimer, lim.Forward);
        lim.loginScreen = Obj("LIMLogin", screen, false);
        lim.userInput = Input("User", lim.loginScreen);
        lim.passwordInput = Input("Password", lim.loginScreen);
        Button("Login", lim.loginScreen, lim.Login);
        lim.successWindow = Obj("Success", screen, false);
        lim.expire_output = Text("Expire", lim.successWindow);
        Button("MainMenu", lim.successWindow, lim.MainMenu);
        lim.failWindow = Obj("Fail", screen, false);
        Text("Message", lim.failWindow, "Attivazione non riuscita");
        Button("MainMenu", lim.failWindow, lim.MainMenu);
        lim.loadingWindow = Loading(screen);
        return screen;
    }

    static GameObject PopUp()
    {
        GameObject popup = Popup("PopUp");
        PopUpMessage message = popup.AddComponent<PopUpMessage>();
        Button ok = Button("Ok", popup, message.Close);
        message.Set("ok_button", ok).Set("text", Text("Message", popup)).Set("text_2", Text("Message2", popup)).Set("ok_text", Text("Label", ok.gameObject));
        return popup;
    }
}
