/*
 * Drives the main menu, starting with an intro animation. It then shows the screens for the story,
 * endless, exercise and homework modes by enabling one GameObject and disabling others. ScreenBack
 * components get their caller set so back navigation returns to the screen that opened them, with
 * altModeMenu taking modeMenu's place whenever GlobalFlags.LIM is set. The homework path is a
 * chain of coroutines: pick or enter a user, log in, fetch classes, fetch lessons, fetch the
 * exercise. Each step calls NetworkManager and, on failure, shows an error popup and an earlier
 * screen. Game starts go through StartGame, which saves mode and difficulty through FileHandler
 * and loads the next scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {

    public CanvasGroup background;
    public GameObject startScreen;
    public GameObject modeMenu;
    public GameObject altModeMenu;
    public GameObject diffMenu;
    public GameObject exerciseMenu;
    public GameObject optionsMenu;
    public GameObject storyMenu;
    public GameObject loadingScreen;
    public GameObject loginScreen;
    public InputField userInput;
    public InputField passwordInput;
    public GameObject userMenu;
    public GameObject classSelectScreen;
    public GameObject lessonSelectScreen;
    public GameObject popUpPrefab;
    private GameObject currentPopUp;
    public GameObject exitButton;
    public NetworkManager netManager;
    /// <summary>
    /// Set to NUMBER_OF_GAMEMODES in Awake until a mode is picked; StartGame saves whatever it
    /// holds.
    /// </summary>
    public GameModes selected_mode;
    private Dictionary<string, string> login_pars;
    


    public CanvasGroup fragments;
    public CanvasGroup flare;
    public CanvasGroup white;
    public GameObject logo_wide;
    public GameObject logoIntro;
    public CanvasGroup NGLogo;
    /// <summary>
    /// fadeStep / fadeTime is the per-frame Lerp factor of the intro fades: with 0.01 and a
    /// fadeTime of 1, each frame moves alpha 1% of the remaining distance.
    /// </summary>
    public float fadeStep = 0.01f;
    public float fadeTime;

    /// <summary>
    /// Filled by the login form and the selection callbacks; selected_class and selected_lesson
    /// feed the lesson and exercise requests.
    /// </summary>
    string user, passwd, selected_class, selected_lesson;

    void Awake()
    {
        AudioManager.Instance.LoadPreferences();
        
        startScreen.SetActive(true);
        modeMenu.SetActive(false);
        background.gameObject.SetActive(true);

        netManager = NetworkManager.Instance;
        GlobalFlags flags = GlobalFlags.Instance;

        selected_mode = GameModes.NUMBER_OF_GAMEMODES;

        //Starting menu music
        AudioManager.Instance.PlaySound(Sound.MENU_THEME, false, true);
         

        // Time.time counts from application start, so the intro plays only when the menu loads
        // within the first second and not on later loads of this scene.
        if(Time.time < 1f)
            StartCoroutine("StartCycle");
    }
    /// <summary>
    /// Runs the intro once: it waits 3 s, fades NGLogo, plays the cracking sound and waits 1.5 s,
    /// then raises the flare, fades to white, swaps in the start screen behind the white and fades
    /// the white out. The outer loop always breaks after one pass, and a click only cuts the final
    /// white fade short.
    /// </summary>
    IEnumerator StartCycle()
    {
        AudioManager.Instance.StopAll();
        startScreen.SetActive(false);
        background.alpha = 0f;
        bool jump = false;
        while (true)
        {
            NGLogo.gameObject.SetActive(true);
            logoIntro.SetActive(true);            
            fragments.gameObject.SetActive(false);        
            white.alpha = 0f;
            flare.alpha = 0f;

            float time = 0f;

            while (time < 3f)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    jump = true;
                }
                time += Time.deltaTime;
                yield return null;
            }
            // Exponential fade: each frame alpha keeps (1 - factor) of itself, so with a factor of
            // 0.01 going from 1 to below 0.1 takes about 230 frames.
            while (NGLogo.alpha > .1f)
            {
                NGLogo.alpha = Mathf.Lerp(NGLogo.alpha, 0f, fadeStep / fadeTime);
                if (Input.GetMouseButtonDown(0))
                {
                    jump = true;
                }
                yield return null;
            }
            NGLogo.gameObject.SetActive(false);
            AudioManager.Instance.PlaySound(Sound.GEM_CRACKING, true, true);
            time = 0f;
            while (time < 1.5f)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    jump = true;
                }
                time += Time.deltaTime;
                yield return null;
            }
            jump = false;
            flare.alpha = 0f;
            // Alpha climbs from 0 toward 1, so the loop ends once it passes 0.6, the first value
            // within 0.1 of 0.7.
            while (Mathf.Abs(flare.alpha - .7f) > 0.1f)
            {
                flare.alpha = Mathf.Lerp(flare.alpha, 1f, fadeStep / fadeTime);
                if (Input.GetMouseButtonDown(0))
                {
                    jump = true;
                }
                yield return null;
            }
            jump = false;

            // Ends once white is within 0.02 of opaque; it is then set to exactly 1 because Lerp
            // only approaches the target.
            while (Mathf.Abs(white.alpha - 1f) > .02f)
            {
                flare.alpha = Mathf.Lerp(flare.alpha, 1f, fadeStep / fadeTime);
                white.alpha = Mathf.Lerp(white.alpha, 1f, fadeStep / fadeTime);
                if (Input.GetMouseButtonDown(0))
                {
                    jump = true;
                }
                yield return null;
            }
            white.alpha = 1f;
            logo_wide.SetActive(false);
            flare.alpha = 0f;
            startScreen.SetActive(true);
            background.alpha = 1f;            

            jump = false;

            time = 0;
            // Subtracts frame time, so the white overlay clears in about one second; a click
            // breaks out and leaves white at its current alpha.
            while (white.alpha > 0f)
            {
                time += Time.deltaTime;
                white.alpha -= Time.deltaTime;
                if (Input.GetMouseButtonDown(0))
                {                    
                    jump = true;
                    break;
                }
                yield return null;
            }
            break;
        }
        logoIntro.SetActive(false);
        startScreen.SetActive(true);
        background.alpha = 1f;
    }

    /// <summary>
    /// With LIM set and isExpired true, only a popup appears and the start screen stays; otherwise
    /// LIM picks altModeMenu over modeMenu.
    /// </summary>
    public void Play()
    {
        if (GlobalFlags.Instance.LIM && GlobalFlags.Instance.isExpired())
        {
            GeneratePopUp("Licenza scaduta!", 20, "Ok", 30);
            return;
        }
        startScreen.SetActive(false);
        if (GlobalFlags.Instance.LIM)
        {
            altModeMenu.SetActive(true);
        }            
        else
        {
            modeMenu.SetActive(true);
        }
    }
    public void Exit()
    {
        StartCoroutine("ExitGame");
        
    }
    /// <summary>
    /// Waits frame by frame until NetworkManager stops sending, so a report in progress is not cut
    /// off by quitting.
    /// </summary>
    IEnumerator ExitGame()
    {
        Debug.Log("Quitting application");
        while (netManager.isSendingData)
            yield return null;
        Application.Quit();
    }
    public void Options(bool state)
    {
        optionsMenu.SetActive(state);
        startScreen.SetActive(!state);
    }
    /// <summary>
    /// Without overwrite, a popup is made only if none exists, so a second message while one is
    /// shown is dropped. With overwrite, existing popups are destroyed and the new one replaces
    /// them. currentPopUp keeps the last one made so Endless and ExerciseMode can remove it.
    /// </summary>
    public void GeneratePopUp(string message, int msg_size, string ok_message, int ok_msg_size, bool overwrite = false)
    {
        if (overwrite)
        {
            // The old popups go at the end of the frame, so the new one is made without the check.
            Object[] objs = FindObjectsOfType(typeof(PopUpMessage));
            foreach(Object pM in objs)
            {
                Destroy(((PopUpMessage)pM).gameObject);
            }
        }        
        if (overwrite || FindObjectsOfType(typeof(PopUpMessage)).Length == 0)
        {
            currentPopUp = Instantiate(popUpPrefab);
            currentPopUp.transform.localScale = Vector3.one;
            currentPopUp.GetComponent<PopUpMessage>().SetText(message, msg_size, ok_message, ok_msg_size);
        }
    }
    /// <summary>
    /// Picks the entry point from progress. With medium level 0 open, the difficulty menu is shown.
    /// With only easy level 1 open, the easy story menu is filled. With neither, CurrentLevel is
    /// set to 1 and the game starts on easy, which StartGame turns into the Introduction scene.
    /// </summary>
    public void Story()
    {
        modeMenu.SetActive(false);

        FileHandler.SetInt("Mode", (int)GameModes.STORY);
        diffMenu.GetComponent<ScreenBack>().caller = modeMenu;
        //Go to diff only if the enigma is unlocked
        if (LevelManager.Instance.isLevelUnlocked(Difficulty.MEDIUM, 0))
        {
            diffMenu.SetActive(true);
            diffMenu.GetComponent<DiffMenu>().Init();
        }
        else if(LevelManager.Instance.isLevelUnlocked(Difficulty.EASY, 1))
        {
            selected_mode = GameModes.STORY;
            FileHandler.SetInt("Diff", (int)Difficulty.EASY);
            storyMenu.SetActive(true);
            storyMenu.GetComponent<StoryMenu>().Fill(Difficulty.EASY);
            storyMenu.GetComponent<ScreenBack>().caller = modeMenu;
        }
        else
        {
            FileHandler.SetInt("Diff", (int)Difficulty.EASY);
            FileHandler.SetInt("CurrentLevel", 1);
            selected_mode = GameModes.STORY;
            FileHandler.SetInt("Mode", (int)GameModes.STORY);
            StartGame(Difficulty.EASY);
        }
        
    }
    /// <summary>
    /// DestroyImmediate removes the popup within this frame rather than at its end.
    /// </summary>
    public void Endless()
    {
        SelectMode(GameModes.ENDLESS);
        if(currentPopUp != null)
        {
            DestroyImmediate(currentPopUp);
        }
    }
    /// <summary>
    /// Under LIM the exercise menu's back button uses its alternative target, matching the
    /// alternative mode menu.
    /// </summary>
    public void ExerciseMode()
    {
        modeMenu.SetActive(false);
        altModeMenu.SetActive(false);
        exerciseMenu.SetActive(true);
        if (GlobalFlags.Instance.LIM)
        {
            exerciseMenu.GetComponent<ScreenBack>().useAlternative = true;
        }
        if (currentPopUp != null)
        {
            DestroyImmediate(currentPopUp);
        }
    }
    /// <summary>
    /// An empty selection is ignored; otherwise the chosen operators are saved before exercise mode
    /// opens the difficulty menu.
    /// </summary>
    public void FixOperators(Operators[] ops)
    {
        if (ops.Length > 0)
        {
            JSONHandler.WriteOperators(ops);
            SelectMode(GameModes.EXERCISE);
        }
    }
    /// <summary>
    /// Only OFFLINE, PASSWORD and EMPTY make a popup, and any other error shows nothing; type is
    /// appended to the empty-result message.
    /// </summary>
    void CheckError(NetErrors error, string type = "")
    {
        switch (error)
        {
            case NetErrors.OFFLINE:
                GeneratePopUp("Niente connessione!", 20, "Ok", 30);
                break;
            case NetErrors.PASSWORD:
                GeneratePopUp("Nome utente o password\nsbagliati!", 15, "Ok", 30);
                break;
            case NetErrors.EMPTY:
                GeneratePopUp("Nessuna " + type, 20, "Ok", 30);
                break;
        }
    }
    /// <summary>
    /// SelectMode activates diffMenu, so it is hidden again here, and the login screen's back
    /// button is pointed at whichever mode menu LIM selects before the login coroutine starts.
    /// </summary>
    public void Homework()
    {
        SelectMode(GameModes.HOMEWORK);
        diffMenu.SetActive(false);
        if (GlobalFlags.Instance.LIM)
        {
            loginScreen.GetComponent<ScreenBack>().caller = altModeMenu;
        }
        else
        {
            loginScreen.GetComponent<ScreenBack>().caller = modeMenu;
        }
        loginScreen.GetComponent<ScreenBack>().useCaller = true;
        StartCoroutine("HomeworkComms");
    }
    /// <summary>
    /// With zero saved users the login form opens. One user is logged in again automatically, and
    /// on failure the form opens with a popup only for OFFLINE. Two or more users get a list to
    /// choose from, and the choice arrives in SelectUser.
    /// </summary>
    IEnumerator HomeworkComms()
    {
        loadingScreen.SetActive(true);
        NetErrors error = NetErrors.NONE;
        //If no previous login has been previously done, user has to log in in order to access the platform
        if(netManager.UsersCount == 0)
        {
            AddUser();
        }
        //If there's only one user, the platform automatically uses the old login credentials
        else if(netManager.UsersCount == 1)
        {
            if (netManager.Login(netManager.GetUsers[0], out error, false))
            {                
                yield return StartCoroutine("GetClasses");
            }
            else
            {                
                if(error == NetErrors.OFFLINE)
                {
                    CheckError(error);
                }                
                AddUser();
            }
        }
        //Otherwise, the user can select with which credential to log in
        else
        {
            userMenu.SetActive(true);
            userMenu.GetComponent<ScreenBack>().useCaller = true;
            if (GlobalFlags.Instance.LIM)
            {
                userMenu.GetComponent<ScreenBack>().caller = altModeMenu;
            }
            else
            {
                userMenu.GetComponent<ScreenBack>().caller = modeMenu;
            }
            userMenu.GetComponent<UserMenu>().Fill(netManager.GetUsers, true);
        }
        yield return null;
        loadingScreen.SetActive(false);
    }
    public void SelectUser(User user)
    {
        userMenu.SetActive(false);
        NetErrors error = NetErrors.NONE;
        // On a failed login the error is shown and the login form opens.
        netManager.Login(user, out error, false);
        if(error == NetErrors.NONE)
        {
            StartCoroutine("GetClasses");
        }
        else
        {
            CheckError(error);
            AddUser();
        }
    }
    public void AddUser()
    {
        diffMenu.SetActive(false);
        exerciseMenu.SetActive(false);
        classSelectScreen.SetActive(false);
        lessonSelectScreen.SetActive(false);
        modeMenu.SetActive(false);
        userMenu.SetActive(false);
        loginScreen.SetActive(true);
    }
    public void LoginForm()
    {
        StartCoroutine("LoginFormComms");
    }
    /// <summary>
    /// Reads the fields, hides the form and logs in. On failure the form returns with the error
    /// logged and shown, and the coroutine ends there.
    /// </summary>
    IEnumerator LoginFormComms()
    {
        loadingScreen.SetActive(true);
        user = userInput.text;
        passwd = passwordInput.text;

        loginScreen.SetActive(false);
        NetErrors error = NetErrors.NONE;
        if(netManager.Login(user, passwd, out error, false))
        {
            yield return StartCoroutine("GetClasses");
        }
        else
        {
            loadingScreen.SetActive(false);
            loginScreen.SetActive(true);
            Debug.LogError("Not Logged! " + error);
            CheckError(error);
            yield break;
        }
        yield return null;
        loadingScreen.SetActive(false);
    }
    /// <summary>
    /// Fetches the user's classes. An EMPTY result returns to the mode menu; other errors return to
    /// the login form.
    /// </summary>
    IEnumerator GetClasses()
    {
        NetErrors error = NetErrors.NONE;
        List<Classes> data = netManager.GetClasses(out error);
        Debug.Log(data.Count);
        if (error != NetErrors.NONE)
        {
            CheckError(error, "classe");
            loadingScreen.SetActive(false);
            if (error == NetErrors.EMPTY)
            {
                if (GlobalFlags.Instance.LIM)
                {
                    altModeMenu.SetActive(true);
                }
                else
                {
                    modeMenu.SetActive(true);
                }
            }
            else
            {
                loginScreen.SetActive(true);
            }
            yield break;
        }
        // ConvertAll casts each class to DatabaseElement so SelectionMenu can list classes and
        // lessons alike.
        List<DatabaseElement> classes = data.ConvertAll(x => (DatabaseElement)x);
        yield return null;        
        //If there are more than one class, ask user to select one
        if (classes.Count == 1)
        {
            // With exactly one class, the selection screen is filled and closed again at once, the
            // class is taken automatically and lessons are fetched. The lesson screen's back
            // button then skips the class screen and returns to the mode menu.
            classSelectScreen.SetActive(true);
            classSelectScreen.GetComponent<SelectionMenu>().Fill(classes, SelectClass);
            classSelectScreen.SetActive(false);
            selected_class = classes[0].id;
            lessonSelectScreen.GetComponent<ScreenBack>().useCaller = true;
            if (GlobalFlags.Instance.LIM)
            {
                lessonSelectScreen.GetComponent<ScreenBack>().caller = altModeMenu;
            }
            else
            {
                lessonSelectScreen.GetComponent<ScreenBack>().caller = modeMenu;
            }
            yield return StartCoroutine("GetLessonsComms");
        }
        else
        {
            // With several classes the screen stays open and SelectClass receives the pick;
            // selected_class is cleared so an earlier choice is not reused.
            classSelectScreen.SetActive(true);
            selected_class = string.Empty;
            classSelectScreen.GetComponent<SelectionMenu>().Fill(classes, SelectClass);
            lessonSelectScreen.GetComponent<ScreenBack>().useCaller = false;
        }
        if (GlobalFlags.Instance.LIM)
        {
            classSelectScreen.GetComponent<ScreenBack>().useAlternative = true;
        }
    }
    public void SelectClass(string id)
    {
        selected_class = id;
    }
    public void GetLessons()
    {
        StartCoroutine("GetLessonsComms");
    }
    /// <summary>
    /// Fetches lessons for selected_class. On error the class screen is shown again so another
    /// class can be picked; selected_lesson is cleared until SelectLesson sets it.
    /// </summary>
    IEnumerator GetLessonsComms()
    {
        loadingScreen.SetActive(true);
        classSelectScreen.SetActive(false);
        NetErrors error = NetErrors.NONE;
        List<Lesson> data = netManager.GetLessons(selected_class, out error);
        if (error != NetErrors.NONE)
        {
            CheckError(error, "lezione");
            loadingScreen.SetActive(false);
            classSelectScreen.SetActive(true);
            yield break;
        }
        List<DatabaseElement> lessons = data.ConvertAll(x => (DatabaseElement)x);        
        lessonSelectScreen.SetActive(true);
        selected_lesson = string.Empty;
        lessonSelectScreen.GetComponent<SelectionMenu>().Fill(lessons, SelectLesson);
        yield return null;
        loadingScreen.SetActive(false);
    }
    public void SelectLesson(string id)
    {
        selected_lesson = id;
    }
    public void GetExercises()
    {
        StartCoroutine("GetExercisesComms");
    }
    /// <summary>
    /// Requests the exercise for selected_lesson. Success starts the game on MEDIUM with
    /// selected_mode as set earlier (HOMEWORK on the Homework path), and failure reopens the lesson
    /// list.
    /// </summary>
    IEnumerator GetExercisesComms()
    {
        loadingScreen.SetActive(true);
        lessonSelectScreen.SetActive(false);
        NetErrors error = NetErrors.NONE;
        netManager.GetExercise(selected_lesson, out error);
        if (error != NetErrors.NONE)
        {
            CheckError(error);
            loadingScreen.SetActive(false);
            lessonSelectScreen.SetActive(true);
            yield break;
        }
        StartGame(Difficulty.MEDIUM);
        yield return null;
    }
    /// <summary>
    /// Stores the mode, closes the mode screens and opens the difficulty menu, whose back button
    /// returns to the screen that led there; STORY starts the game at once with the difficulty
    /// stored under Diff.
    /// </summary>
    public void SelectMode(GameModes mode)
    {
        selected_mode = mode;
        FileHandler.SetInt("Mode", (int)selected_mode);
        storyMenu.SetActive(false);
        modeMenu.SetActive(false);
        altModeMenu.SetActive(false);
        exerciseMenu.SetActive(false);
        diffMenu.SetActive(true);
        diffMenu.GetComponent<DiffMenu>().Init();
        switch (mode)
        {
            case GameModes.EXERCISE:
                diffMenu.GetComponent<ScreenBack>().caller = exerciseMenu;
                break;
            case GameModes.HOMEWORK:
                diffMenu.GetComponent<ScreenBack>().caller = lessonSelectScreen;
                break;
            case GameModes.STORY:
                diffMenu.GetComponent<ScreenBack>().caller = modeMenu;
                StartGame((Difficulty)FileHandler.GetInt("Diff"));
                break;
            default:
                diffMenu.GetComponent<ScreenBack>().caller = modeMenu;
                break;
        }
    }

    /// <summary>
    /// Saves mode and difficulty, reports the new game, then loads a scene. In story, CurrentLevel
    /// 1 loads Introduction, 5 loads Intermission and any other value loads the main game; other
    /// modes always load the main game. The menus are hidden and the loading screen shown while the
    /// load runs.
    /// </summary>
    public void StartGame(Difficulty diff)
    {        
        FileHandler.SetInt("Mode", (int)selected_mode);
        FileHandler.SetInt("Diff", (int)diff);
        netManager.SendNewGameReport(diff, selected_mode);
        if (selected_mode == GameModes.STORY)
        {
            if (FileHandler.GetInt("CurrentLevel") == 1)
            {
                SceneManager.LoadSceneAsync("Introduction").allowSceneActivation = true;
            }
            else if (FileHandler.GetInt("CurrentLevel") == 5)
            {
                SceneManager.LoadSceneAsync("Intermission").allowSceneActivation = true;
            }
            else
            {
                SceneManager.LoadSceneAsync("3DMainGame").allowSceneActivation = true;
            }
        }
        else
        {
            SceneManager.LoadSceneAsync("3DMainGame").allowSceneActivation = true;
        }
        
        diffMenu.SetActive(false);
        exerciseMenu.SetActive(false);
        loadingScreen.SetActive(true);
    }
}
