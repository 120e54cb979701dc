/*
 * Runs a room-by-room quiz: each room shows a problem with up to three answers on the doors other
 * than the one the player came in by, and the player answers by choosing a direction. Awake reads
 * the mode and difficulty through FileHandler and builds the first problem. STORY generates it
 * from a level file, ENDLESS and EXERCISE from a running difficulty, and HOMEWORK reads it from a
 * map. Awake then lays out the text and starts the MainCycle coroutine. MainCycle polls
 * InputManager each physics step or reacts to the timer running out, then scores and reports the
 * answer and runs ExitRoom, the monster bar, fades, EndLevel and EnterRoom in that order. Every
 * wait in these coroutines also checks the pause flag, and a session ends in GameOver, EndExercise
 * or a scene load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public GameModes selected_mode;
    public Difficulty selected_difficulty;
    /// <summary>
    /// Base points per level index for STORY and HOMEWORK, scaled by the fraction of time left.
    /// ENDLESS and EXERCISE always use the first entry, 100. Level indices past 14 have no entry
    /// here.
    /// </summary>
    private int[] scoreAtFloor = new int[] { 100, 150, 200, 300, 450, 600, 750, 1000, 1500, 2000, 3000, 4500, 6000, 7500, 10000 };

    /// <summary>
    /// The door the player came in through; it never holds an answer, and choosing it only plays
    /// the locked-door sound. After an answer it becomes the door across from the chosen one,
    /// computed as (chosen + 2) % 4.
    /// </summary>
    public Direction entrance_direction = Direction.DOWN;
    /// <summary>
    /// solutions, doors and door_targets are all indexed by the integer value of Direction, so each
    /// list needs one entry per direction in enum order.
    /// </summary>
    public List<MyText> solutions;
    public List<Animator> doors;
    public List<Transform> door_targets;

    public GameObject endGameReportPrefab;
    public GameObject gameOverReportPrefab;
    public GameObject endLevelReportPrefab;
    public GameObject coinPopUp;
    /// <summary>
    /// Report object from EndLevel, destroyed once the player asks for the next level.
    /// </summary>
    private GameObject end_level_report;

    public GameObject success;
    public GameObject error;
    public GameObject timeOver;
    public GameObject blackScreen;
    public MonsterBar monsterBarUI;
    public GameObject room_ui;
    public GameObject room_mesh;
    public GameObject player_obj;
    public GameObject pauseMenu;
    public CanvasGroup coin;


    /// <summary>
    /// In STORY and HOMEWORK, current_level indexes both the loaded level list and score, and
    /// current_room indexes the room inside that level.
    /// </summary>
    public int current_level = 0;
    public int current_room = 0;
    /// <summary>
    /// One running score per level (STORY, HOMEWORK) or a single slot (ENDLESS, EXERCISE), sized in
    /// Awake before anything reads it.
    /// </summary>
    private int[] score;
    public int totalScore
    {
        get
        {
            int res = 0;
            foreach (int score_floor in score)
            {
                res += score_floor;
            }
            return res;
        }
    }

    /// <summary>
    /// Difficulty fed to the generator in ENDLESS and EXERCISE and a multiplier in their score; it
    /// rises after a correct answer and falls after a wrong one, never below 1.
    /// </summary>
    [SerializeField]
    private int local_diff;
    private Operators[] exercise_ops;
    public TimerBar timer;


    public RoomData current_problem;
    public MyText problemStatement;
    /// <summary>
    /// Problems per run: stays 10 in EXERCISE, is the room count of the current level in STORY, and
    /// is the room count across all levels in HOMEWORK.
    /// </summary>
    private int maxProblems = 10;
    public Direction correctDirection;
    public PlayerMovement player;
    private int problemsSolved = 0;
    private int problemsPassed = 0;
    private int lifetimeProblemsSolved= 0;
    private int lifetimeProblemsPassed = 0;
    /// <summary>
    /// GetDifficulty alternates runs of normal and harder rooms; these are the run lengths, and the
    /// current_ counters track progress through the current run.
    /// </summary>
    private int n_easy = 3;
    private int n_hard = 1;
    private int current_n_easy;
    private int current_n_hard;
    private bool getHard;
    private int coinGainIncrement;
    public Vector3 playerDestPos;
    /// <summary>
    /// Per-answer flags: correct is cleared at the start of every poll, while timeOut is set by the
    /// timer callback and cleared at the end of ExitRoom.
    /// </summary>
    private bool correct = false;
    private bool timeOut = false;

    public RoomGenerator generator;

    public NetworkManager netManager = null;


    /// <summary>
    /// HOMEWORK rooms, ready-made, grouped as levels of rooms.
    /// </summary>
    [SerializeField]
    private List<List<RoomData>> map;
    /// <summary>
    /// STORY inputs, one per room, turned into rooms by the generator.
    /// </summary>
    [SerializeField]
    private List<List<ProblemInput>> diff_map;
    /// <summary>
    /// Set by BeginNextLevel; EndLevel waits on it after showing the report.
    /// </summary>
    private bool begin_next_level;

    private bool game_paused = false;
    public bool isGamePaused { get { return game_paused; } }
    private static GameManager instance = null;
    /// <summary>
    /// Stays true from the moment an answer or timeout is taken until the next poll, so Pause does
    /// not restart the timer during a room change.
    /// </summary>
    private bool keyPressed = false;
    [SerializeField]
    private Color correct_answer_color;
    [SerializeField]
    private Color wrong_answer_color;
    /// <summary>
    /// Finds the scene's GameManager on first use if Awake has not run yet.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            { instance = FindObjectOfType<GameManager>(); }
            return instance;
        }
    }

    /// <summary>
    /// If a second GameManager exists, this object is destroyed and skips its setup.
    /// </summary>
    void Awake()
    {
        //Singleton
        instance = FindObjectOfType<GameManager>();
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        game_paused = false;


        problemsSolved = 0;
        problemsPassed = 0;
        netManager = Singleton<NetworkManager>.Instance;

        // Mode and difficulty are stored as integers and cast straight to their enums.
        selected_mode = (GameModes)FileHandler.GetInt("Mode");
        Debug.Log(selected_mode);
        selected_difficulty = (Difficulty)FileHandler.GetInt("Diff");
        Debug.Log(selected_difficulty);

        Singleton<AudioManager>.Instance.PlaySound(Sound.THEME, false, false);

        // The timer calls TimerOut when it runs out, and MainCycle then handles the room as
        // answered.
        timer.LinkTimeOut(TimerOut, true);

        if (Singleton<GlobalFlags>.Instance.LIM)
        {
            timer.gameObject.SetActive(false);
            problemStatement.transform.localPosition = new Vector3(0f, 25f, 0f);
        }

        switch (selected_mode)
        {
            case GameModes.STORY:
                //first time !
                diff_map = JSONHandler.LoadLevel(FileHandler.GetInt("CurrentLevel"));
                // STORY starts at level 0, room 0 of the level file named by CurrentLevel, and
                // score gets one slot per level of that file.
                current_problem = generator.GenerateRoom(diff_map[current_level][current_room], selected_difficulty);
                score = new int[diff_map.Count];
                // For example, a file with 10 levels gives (int)(10 / 5f) = 2.
                coinGainIncrement = (int)(diff_map.Count / 5f);
                maxProblems = diff_map[current_level].Count;

                break;
            case GameModes.ENDLESS:
                score = new int[1];
                local_diff = 1;
                exercise_ops = new Operators[] { Operators.SUM, Operators.DIFF, Operators.MULTI, Operators.DIVS };
                // ENDLESS draws from all four operators and asks GetDifficulty, so its first room
                // already counts toward the easy/hard run.
                current_problem = generator.GenerateRoom(new ProblemInput(string.Empty, string.Empty, GetDifficulty(), exercise_ops, exercise_ops.Length), selected_difficulty);
                break;
            case GameModes.EXERCISE:
                score = new int[1];
                local_diff = 1;
                exercise_ops = JSONHandler.GetOperators();
                // EXERCISE uses the operator set from JSONHandler and, for this first room only,
                // local_diff directly.
                current_problem = generator.GenerateRoom(new ProblemInput(string.Empty, string.Empty, local_diff, exercise_ops, exercise_ops.Length), selected_difficulty);
                monsterBarUI.gameObject.SetActive(false);
                // maxProblems still holds its default of 10 here, giving 2.
                coinGainIncrement = (int)(maxProblems / 5f);
                break;
            case GameModes.HOMEWORK:
                string path = FileHandler.GetString("Map");
                Debug.Log("Map: " + path);
                map = JSONHandler.LoadMap(path);
                // HOMEWORK counts every room in the map as a problem; levels of 3 and 4 rooms give
                // maxProblems 7. Rooms are taken from the map as they are, without the generator.
                maxProblems = 0;
                foreach (List<RoomData> list in map)
                {
                    maxProblems += list.Count;
                }
                current_problem = map[current_level][current_room];
                score = new int[map.Count];
                monsterBarUI.gameObject.SetActive(false);
                coinGainIncrement = (int)(map.Count / 5f);
                break;
        }

        // This runs after the mode switch and overwrites local_diff. The first ENDLESS or EXERCISE
        // room was therefore made at difficulty 1, and later rooms start from 1, 5 or 10.
        switch (selected_difficulty)
        {
            case Difficulty.EASY:
                monsterBarUI.SetDistance(5);
                local_diff = 1;
                break;
            case Difficulty.MEDIUM:
                monsterBarUI.SetDistance(4);
                local_diff = 5;
                break;
            case Difficulty.HARD:
                local_diff = 10;
                monsterBarUI.SetDistance(2);
                // HARD shrinks the statement and every answer text by one font size step.
                problemStatement.fontSize--;
                for (int index = 0; index < (int)Direction.NUMBER_OF_DIRECTIONS; index++)
                {
                    solutions[index].fontSize--;
                }
                break;
        }

        // Text must be laid out before MainCycle starts, because SetTextMesh sets
        // correctDirection, which the first poll compares against.
        ResetTextMesh();
        SetTextMesh();
        StartCoroutine("MainCycle");
    }

    /// <summary>
    /// Timer callback; it only raises the flag, and MainCycle picks it up on its next poll.
    /// </summary>
    public void TimerOut()
    {
        timeOut = true;
    }

    #region general_functions

    /// <summary>
    /// Fades in, then each physics step polls the directions; on an answer it runs the mode's whole
    /// sequence before polling again. The loop is left through a break after GameOver or
    /// EndExercise, or through StopCoroutine("MainCycle").
    /// </summary>
    IEnumerator MainCycle()
    {
        blackScreen.SetActive(true);
        blackScreen.GetComponent<Fading>().FadingIn();
        yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading());
        blackScreen.SetActive(false);
        // The timer is reset and started with the problem's time for the selected difficulty;
        // InputManager.DirectionSelected reports nothing while timer.started is false.
        timer.Reset();
        timer.Init(current_problem.GetTime(selected_difficulty));
        timer.SetState(true);
        int answer_id = 0;
        while (true)
        {
            keyPressed = false;
            correct = false;
            for (int i = 0; i < (int)Direction.NUMBER_OF_DIRECTIONS; i++)
            {
                Direction selectedDirection = (Direction)i;
                // DirectionSelected clears the flag it reports, so each press is seen once, and
                // the loop stops at the first direction found.
                if (InputManager.Instance.DirectionSelected(selectedDirection))
                {
                    if (entrance_direction != selectedDirection)
                    {
                        // Maps the door to the answer index used by SetTextMesh. With entrance 2,
                        // door 3 gives (3 - 2 + 4) % 4 - 1 = 0, the first answer; door 0 gives 1
                        // and door 1 gives 2. The entrance itself would give -1 but is filtered
                        // out above.
                        answer_id = (i - (int)entrance_direction + 4) % 4 - 1;
                        Debug.Log("Answer id: " + answer_id);

                        // Updated before ExitRoom, which relies on (entrance_direction + 2) % 4
                        // now being the chosen door.
                        entrance_direction = (Direction)((i + 2) % 4);
                        correct = correctDirection == selectedDirection;
                        keyPressed = true;
                    }
                    else
                    {
                        Singleton<AudioManager>.Instance.PlaySound(Sound.DOOR_LOCKED, false, true);
                    }
                    Debug.Log("Direction selected: " + selectedDirection);
                    break;
                }
            }

            // A timeout counts as an answer and runs the same scoring and room change, with
            // correct left false unless a door was chosen in this same poll.
            if (timeOut)
            {
                keyPressed = true;
            }

            if (keyPressed)
            {
                timer.SetState(false);

                // problemsPassed counts every answered room, timeouts included, and is sent as the
                // problem's sequence number.
                problemsPassed++;
                if (correct)
                {
                    problemsSolved++;
                }
                if (selected_mode == GameModes.STORY)
                {
                    /**
             * Sending that problem to server
             */
                    Singleton<NetworkManager>.Instance.SendProblemResult(current_problem, timer.timeLeft, correct, problemsPassed, current_problem.solutions[answer_id].id);
                    // AddScore runs before current_room or current_level change, so points go to
                    // the level just played.
                    AddScore();

                    //Prepare for next level

                    if (current_room >= diff_map[current_level].Count - 1)
                    {
                        // After the level's last room current_room wraps to 0 while current_level
                        // stays; EndLevel reads that 0 as the end of the level.
                        current_room = 0;
                    }
                    else
                    {
                        current_room += 1;
                    }

                    yield return StartCoroutine(WaitForPause());
                    yield return StartCoroutine(ExitRoom());


                    // Waits for the walk to the chosen door, started in ExitRoom, to finish.
                    yield return new WaitUntil(() => !player.moving && !isGamePaused);

                    // A wrong answer or timeout starts the monster bar and waits for it to stop or
                    // for SignalLoss. A loss fades out and ends the run in GameOver.
                    if (!correct)
                    {
                        monsterBarUI.StartCycle(correct, false);
                        yield return new WaitUntil(() => (!monsterBarUI.isMoving || lost) && !isGamePaused);
                        if (lost)
                        {
                            blackScreen.SetActive(true);
                            blackScreen.GetComponent<Fading>().FadingOut();
                            yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);
                            GameOver();
                            break;
                        }
                    }
                    else
                        monsterBarUI.StartCycle(correct, false);

                    blackScreen.SetActive(true);
                    blackScreen.GetComponent<Fading>().FadingOut();
                    yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);

                    // EndLevel may load the next level file and reset current_level, so the next
                    // problem is generated only after it returns.
                    yield return StartCoroutine(EndLevel());
                    current_problem = generator.GenerateRoom(diff_map[current_level][current_room], selected_difficulty);

                    yield return StartCoroutine(WaitForPause());
                    // EnterRoom lays out the new current_problem behind the black screen before it
                    // fades in.
                    EnterRoom();

                    blackScreen.GetComponent<Fading>().FadingIn();
                    yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);
                    blackScreen.SetActive(false);

                    yield return new WaitUntil(() => !player.moving && !isGamePaused);
                    timer.SetState(true);
                }
                else if (selected_mode == GameModes.ENDLESS || selected_mode == GameModes.EXERCISE)
                {
                    /**
                     * Send Endless  problem result
                     */
                    Singleton<NetworkManager>.Instance.SendProblemResult(current_problem, timer.timeLeft, correct, problemsPassed, current_problem.solutions[answer_id].id);
                    // AddScore runs before local_diff changes. Afterwards a correct answer adds 1
                    // plus the Difficulty value, and a wrong answer or timeout subtracts 1 with a
                    // floor of 1. With local_diff 5 and a difficulty value of 1, correct gives 7
                    // and wrong gives 4.
                    AddScore();

                    //Prepare for next level

                    if (correct)
                        local_diff += 1 + (int)selected_difficulty;

                    else
                        local_diff = local_diff > 1 ? local_diff - 1 : 1;

                    Debug.Log("diff: " + local_diff);


                    yield return StartCoroutine(WaitForPause());
                    yield return StartCoroutine(ExitRoom());

                    // The next room is generated during the exit walk, using the already updated
                    // difficulty.
                    current_problem = generator.GenerateRoom(new ProblemInput(string.Empty, string.Empty, GetDifficulty(), exercise_ops, exercise_ops.Length), selected_difficulty);

                    yield return new WaitUntil(() => !player.moving && !isGamePaused);

                    // Only ENDLESS uses the monster bar; EXERCISE skips it, and its bar was hidden
                    // in Awake.
                    if (!correct && selected_mode == GameModes.ENDLESS)
                    {
                        monsterBarUI.StartCycle(correct, false);
                        yield return new WaitUntil(() => (!monsterBarUI.isMoving || lost) && !isGamePaused);
                        if (lost)
                        {
                            blackScreen.SetActive(true);
                            blackScreen.GetComponent<Fading>().FadingOut();
                            yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);
                            GameOver();
                            break;
                        }
                    }
                    else if (selected_mode == GameModes.ENDLESS)
                    {
                        monsterBarUI.StartCycle(correct, false);
                    }

                    blackScreen.SetActive(true);
                    blackScreen.GetComponent<Fading>().FadingOut();
                    yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);

                    // EXERCISE ends once problemsPassed, which rises by one per answer, reaches
                    // maxProblems.
                    if (selected_mode == GameModes.EXERCISE && problemsPassed == maxProblems)
                    {
                        EndExercise();
                    }

                    yield return StartCoroutine(WaitForPause());
                    EnterRoom();

                    blackScreen.GetComponent<Fading>().FadingIn();
                    yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);
                    blackScreen.SetActive(false);

                    yield return new WaitUntil(() => !player.moving && !isGamePaused);
                    timer.SetState(true);
                }
                else if (selected_mode == GameModes.HOMEWORK)
                {
                    Singleton<NetworkManager>.Instance.SendProblemResult(current_problem, timer.timeLeft, correct, problemsPassed, current_problem.solutions[answer_id].id);
                    AddScore();

                    // HOMEWORK moves to the next level after the last room of the current one.
                    if (current_room >= map[current_level].Count - 1)
                    {
                        current_level++;
                        current_room = 0;
                    }
                    else
                    {
                        current_room += 1;
                    }

                    yield return StartCoroutine(WaitForPause());
                    yield return StartCoroutine(ExitRoom());

                    yield return new WaitUntil(() => !player.moving && !isGamePaused);

                    // The session ends when current_level runs past the map; two levels of three
                    // rooms end after the sixth answer. An empty level also ends it, since it has
                    // no room 0.
                    if (current_level < map.Count && current_room < map[current_level].Count)
                    {
                        current_problem = map[current_level][current_room];

                        blackScreen.SetActive(true);
                        blackScreen.GetComponent<Fading>().FadingOut();
                        yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);

                        yield return StartCoroutine(EndLevel());

                        yield return StartCoroutine(WaitForPause());
                        EnterRoom();

                        blackScreen.GetComponent<Fading>().FadingIn();
                        yield return new WaitUntil(() => blackScreen.GetComponent<Fading>().IsNotFading() && !isGamePaused);
                        blackScreen.SetActive(false);

                        yield return new WaitUntil(() => !player.moving && !isGamePaused);
                        timer.SetState(true);
                    }
                    else
                    {
                        EndExercise();
                        break;
                    }
                }
            }

            // Polls once per physics step.
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Does its work only for STORY at the end of a level; otherwise it waits out any pause plus
    /// one frame.
    /// </summary>
    IEnumerator EndLevel()
    {
        yield return StartCoroutine(WaitForPause());
        Debug.Log(current_room);
        // current_room is reset to 0 only when a level has just been completed, so this is the
        // end-of-level test; only a story level ends with a report.
        if (current_room == 0 && selected_mode == GameModes.STORY)
        {
            Debug.Log("Level ended");
            success.SetActive(false);
            error.SetActive(false);
            timeOver.SetActive(false);

            Singleton<AudioManager>.Instance.PlaySound(Sound.VICTORY, true, true);

            // The stored level number drives three things: coins go to index level - 1, the same
            // number is unlocked, and level + 1 is saved and loaded. For example, CurrentLevel 2
            // stores coins at 1, unlocks 2 and saves 3.
            int level = FileHandler.GetInt("CurrentLevel");
            end_level_report = Instantiate(endLevelReportPrefab);
            end_level_report.transform.localScale = Vector3.one;

            // The report gets BeginNextLevel as its callback and returns the coins earned. Its
            // fifth argument is whether monsterDistance is 2 or less.
            int coins = end_level_report.GetComponent<EndLevelReport>().InitReport(problemsSolved, maxProblems, timer.totalElapsed, totalScore, monsterBarUI.monsterDistance <= 2, BeginNextLevel);
            NetworkManager.SendEndLevelReport(problemsSolved, problemsPassed, monsterBarUI.monsterDistance, totalScore, current_level);
            Debug.Log("Updating Level");
            Singleton<LevelManager>.Instance.SetLevelCoins(level - 1, coins, selected_difficulty);
            Singleton<LevelManager>.Instance.UnlockLevel(level, selected_difficulty);
            FileHandler.SetInt("CurrentLevel", level + 1);
            current_level = 0;
            diff_map = JSONHandler.LoadLevel(level + 1);
            begin_next_level = false;
            // Holds here until BeginNextLevel sets begin_next_level.
            yield return new WaitUntil(() => begin_next_level);

            monsterBarUI.AddDistance(3);
            blackScreen.SetActive(true);
            DestroyImmediate(end_level_report);

            // Counters restart for the new file, and maxProblems becomes the room count of its
            // first level.
            maxProblems = diff_map[current_level].Count;
            problemsSolved = 0;
            problemsPassed = 0;
        }
        yield return null;
    }

    /// <summary>
    /// Shows the success, error or time-over sign and hides all texts. It then replays the chosen
    /// answer in colour, and after a wrong answer the correct one too, before opening the chosen
    /// door. It returns as soon as the walk starts, and MainCycle waits on player.moving.
    /// </summary>
    IEnumerator ExitRoom()
    {
        yield return StartCoroutine(WaitForPause());
        if (!timeOut)
        {
            if (correct)
                success.SetActive(true);
            else
                error.SetActive(true);
        }
        else
        {
            timeOver.SetActive(true);
        }

        for (int index = 0; index < (int)Direction.NUMBER_OF_DIRECTIONS; index++)
        {
            solutions[index].gameObject.SetActive(false);
        }
        problemStatement.gameObject.SetActive(false);


        if (!timeOut)
        {
            // (entrance_direction + 2) % 4 is the door just chosen, because MainCycle already
            // flipped entrance_direction.
            solutions[((int)entrance_direction + 2) % 4].gameObject.SetActive(true);
            if (correct)
            {
                solutions[((int)entrance_direction + 2) % 4].color = correct_answer_color;
                float elapsed = 0f;
                // Shows the answer for at least one second; elapsed still grows while paused, but
                // the loop does not exit until the pause ends.
                while (elapsed < 1 || isGamePaused)
                {
                    elapsed += Time.deltaTime;
                    yield return null;
                }
                solutions[((int)entrance_direction + 2) % 4].gameObject.SetActive(false);
            }
            else
            {
                solutions[((int)entrance_direction + 2) % 4].color = wrong_answer_color;
                float elapsed = 0f;
                while (elapsed < 1 || isGamePaused)
                {
                    elapsed += Time.deltaTime;
                    yield return null;
                }
                solutions[((int)entrance_direction + 2) % 4].gameObject.SetActive(false);

                // After a wrong answer, the correct door's answer is shown in the correct colour
                // for another second.
                solutions[(int)correctDirection].gameObject.SetActive(true);
                solutions[(int)correctDirection].color = correct_answer_color;
                elapsed = 0f;
                while (elapsed < 1 || isGamePaused)
                {
                    elapsed += Time.deltaTime;
                    yield return null;
                }
                solutions[(int)correctDirection].gameObject.SetActive(false);
            }

        }

        // timeOut is cleared only here, so ExitRoom must run after every answer before the next
        // poll. On a timeout entrance_direction did not change, so the player walks to the door
        // across from the entrance.
        timeOut = false;
        playerDestPos = door_targets[((int)entrance_direction + 2) % 4].position;

        player.SetDirection(entrance_direction);
        doors[((int)entrance_direction + 2) % 4].Play("Opening");
        player.SetDestination(playerDestPos, false);


    }

    /// <summary>
    /// Eases the coin's alpha toward 1 by 6% per frame until it passes 0.9 (38 frames from 0),
    /// holds 0.3 s, then eases it below 0.1. Steps are per frame, so the fade's length depends on
    /// frame rate, and a pause keeps the loops running past their thresholds.
    /// </summary>
    IEnumerator CoinFade()
    {
        coin.alpha = 0f;
        while (coin.alpha < 0.9f || isGamePaused)
        {
            coin.alpha = Mathf.Lerp(coin.alpha, 1, 0.06f);
            yield return null;
        }
        yield return new WaitForSeconds(0.3f);
        while (coin.alpha > 0.1f || isGamePaused)
        {
            coin.alpha = Mathf.Lerp(coin.alpha, 0, 0.06f);
            yield return null;
        }
        coin.alpha = 0f;
    }

    bool coinGained()
    {
        // Divides by coinGainIncrement, which is (count / 5) cast to int. With fewer than five
        // levels or problems that is 0, and the modulo then throws. In ENDLESS the value is never
        // set and stays 0.
        return problemsSolved % coinGainIncrement == 0;
    }


    /// <summary>
    /// Prepares the room for current_problem, so current_problem and entrance_direction must
    /// already be updated. The timer is reset and initialised here, but MainCycle starts it only
    /// after the fade.
    /// </summary>
    void EnterRoom()
    {
        ResetTextMesh();
        SetTextMesh();
        timer.Reset();
        timer.Init(current_problem.GetTime(selected_difficulty));

        doors[((int)entrance_direction + 2) % 4].Play("Close");

        // The player is sent toward the world origin, and MainCycle waits on player.moving before
        // restarting the timer.
        player.SetDestination(Vector3.zero, true);

        doors[(int)entrance_direction].Play("Closing");
        problemStatement.gameObject.SetActive(true);
        for (int index = 0; index < (int)Direction.NUMBER_OF_DIRECTIONS; index++)
        {
            solutions[index].gameObject.SetActive(true);
            solutions[index].color = Color.white;
        }

        success.SetActive(false);
        error.SetActive(false);
        timeOver.SetActive(false);
    }

    /// <summary>
    /// In ENDLESS and EXERCISE a correct answer earns normalTimeLeft × 100 × local_diff (0.5 × 100
    /// × 4 = 200), and a wrong one still earns local_diff. In STORY and HOMEWORK a correct answer
    /// earns scoreAtFloor[current_level] × normalTimeLeft (level 2 with 0.5 left earns 100), and a
    /// wrong one earns current_level + 1. The int casts truncate.
    /// </summary>
    void AddScore()
    {
        if (selected_mode == GameModes.ENDLESS || selected_mode == GameModes.EXERCISE)
        {
            if (correct)
            {
                score[0] += (int)(timer.normalTimeLeft * scoreAtFloor[0] * local_diff);
            }
            else
            {
                score[0] += local_diff;
            }
        }
        else if (selected_mode == GameModes.HOMEWORK || selected_mode == GameModes.STORY)
        {
            if (correct)
            {
                score[current_level] += (int)(scoreAtFloor[current_level] * timer.normalTimeLeft);
            }
            else
            {
                score[current_level] += current_level + 1;
            }
        }

    }

    /// <summary>
    /// Yields one frame at a time until the pause flag clears; each room-changing step starts with
    /// it.
    /// </summary>
    IEnumerator WaitForPause()
    {
        while (isGamePaused)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Returns local_diff for a run of n_easy rooms, then local_diff + max(3, local_diff / 2) for a
    /// run of n_hard rooms. From the starting values, calls 1 to 3 are normal, call 3 also arms
    /// getHard, and call 4 is hard and ends the run. local_diff 4 gives 7 and local_diff 10 gives
    /// 15.
    /// </summary>
    int GetDifficulty()
    {
        if (getHard)
        {
            current_n_hard++;
            if (current_n_hard == n_hard)
            {
                string now = System.DateTime.Now.ToString();
                System.Random random = new System.Random(now.GetHashCode());
                // New run lengths come from a Random seeded with the current time's text. Next
                // excludes its upper bound, so with a difficulty value of 1 the hard run is 1 or 2
                // rooms and the easy run is 3 or 4.
                n_hard = random.Next(1, 2 + (int)selected_difficulty);
                current_n_hard = 0;
                n_easy = random.Next(3, 6 - (int)selected_difficulty);
                current_n_easy = 0;
                getHard = false;
            }
            return local_diff + (int)Mathf.Max(3f, 0.5f * local_diff);
        }
        current_n_easy++;
        if (current_n_easy == n_easy)
        {
            getHard = true;
        }
        return local_diff;
    }

    #endregion

    #region enter_room_functions

    //TEXT GENERATION
    void SetTextMesh()
    {
        problemStatement.text = current_problem.text;
        // Only three answers are written, and solution entries past index 2 are not read.
        for (int index = 0; index < 3; index++)
        {
            // Writes the three answers clockwise starting one step after the entrance, so the
            // entrance door never shows an answer. This order must match the answer id worked out
            // in MainCycle.
            solutions[((int)entrance_direction + index + 1) % 4].text = current_problem.solutions[index].text;
        }
        // Uses the same layout for the correct index: entrance 2 with correct 1 gives (2 + 1 + 1)
        // % 4 = 0.
        correctDirection = (Direction)(((int)entrance_direction + 1 + current_problem.correct) % 4);
    }

    void ResetTextMesh()
    {
        problemStatement.text = string.Empty;
        for (int index = 0; index < (int)Direction.NUMBER_OF_DIRECTIONS; index++)
        {
            solutions[index].text = string.Empty;
        }
        // All four texts, the entrance door's included, are cleared first so no text from the
        // previous room remains. Pots are refilled through the PotGenerator on the generator's
        // object.
        generator.GetComponent<PotGenerator>().FillPots();
    }

    #endregion
    #region end_functions

    /// <summary>
    /// MainCycle's waits on the monster bar stop as soon as this is true; nothing in this class
    /// clears it.
    /// </summary>
    private bool lost;
    public void SignalLoss() { lost = true; }

    /// <summary>
    /// Sends the session report, stops MainCycle (stopping by name works because it was started by
    /// name) and hides the room and player. The game-over report's button reloads the scene in
    /// ENDLESS and calls RestartLevel otherwise.
    /// </summary>
    private void GameOver()
    {
        Singleton<NetworkManager>.Instance.SendSessionReport(problemsSolved, problemsPassed, monsterBarUI.monsterDistance, totalScore, current_level);
        StopCoroutine("MainCycle");



        room_ui.SetActive(false);
        player_obj.SetActive(false);
        GameObject report = Instantiate(gameOverReportPrefab);
        report.transform.localScale = Vector3.one;
        if (selected_mode != GameModes.ENDLESS)
        {
            report.GetComponent<GameOverReport>().InitReport(totalScore, RestartLevel, false);
        }
        else
        {
            report.GetComponent<GameOverReport>().InitReport(totalScore, ReloadLevel, false);
        }

        blackScreen.SetActive(false);

        Singleton<AudioManager>.Instance.PlaySound(Sound.GAME_OVER, true, true);
    }

    public void ReloadLevel()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    void LoadIntermission()
    {
        SceneManager.LoadScene("Intermission");
    }

    /// <summary>
    /// Shows the end-game report; it is called when EXERCISE reaches maxProblems, when HOMEWORK
    /// runs out of map, and when EXERCISE is left through MainMenu.
    /// </summary>
    void EndExercise()
    {
        Singleton<NetworkManager>.Instance.SendSessionReport(problemsSolved, problemsPassed, monsterBarUI.monsterDistance, totalScore, current_level);
        StopCoroutine("MainCycle");

        room_ui.SetActive(false);

        success.SetActive(false);
        error.SetActive(false);
        timeOver.SetActive(false);
        player_obj.SetActive(false);
        pauseMenu.SetActive(false);

        GameObject report = Instantiate(endGameReportPrefab);
        report.transform.localScale = Vector3.one;
        report.GetComponent<EndGameReport>().InitReport(problemsSolved, maxProblems, timer.totalElapsed, totalScore);

        Singleton<AudioManager>.Instance.PlaySound(Sound.VICTORY, true, true);

        blackScreen.SetActive(false);
    }

    /// <summary>
    /// CurrentLevel has already been advanced by EndLevel, and a saved value of 5 loads
    /// Intermission instead of the game scene.
    /// </summary>
    public void BeginNextLevel()
    {
        begin_next_level = true;
        Debug.Log(FileHandler.GetInt("CurrentLevel"));
        if (FileHandler.GetInt("CurrentLevel") == 5)
        {
            SceneManager.LoadScene("Intermission");
        }
        else
        {
            SceneManager.LoadScene("3DMainGame");
        }
    }

    #endregion

    #region utility_functions

    /// <summary>
    /// Freezes the door animators, monster bar, input and fading along with the flag every
    /// coroutine wait checks.
    /// </summary>
    public void Pause(bool state)
    {
        game_paused = state;
        pauseMenu.SetActive(state);

        foreach (Animator anim in doors)
        {
            anim.speed = state ? 0f : 1f;
        }

        monsterBarUI.gamePaused = state;
        InputManager.Instance.inputPaused = state;
        // The timer is resumed on unpause only while no answer is being handled; during a room
        // change MainCycle starts it itself.
        if (!keyPressed)
        {
            timer.SetState(!state);
        }
        blackScreen.GetComponent<Fading>().paused = state;
    }

    /// <summary>
    /// Keeps the higher of the stored and current totals under "BestScore".
    /// </summary>
    private void RecordScore()
    {
        int record = totalScore;
        if (PlayerPrefs.HasKey("BestScore"))
            record = Mathf.Max(PlayerPrefs.GetInt("BestScore"), totalScore);
        PlayerPrefs.SetInt("BestScore", record);
    }

    /// <summary>
    /// Quitting ENDLESS goes through GameOver, while the other modes send the session report first.
    /// </summary>
    public void MainMenu()
    {
        if (selected_mode == GameModes.ENDLESS)
        {
            GameOver();
        }
        else
        {
            Singleton<NetworkManager>.Instance.SendSessionReport(problemsSolved, problemsPassed, monsterBarUI.monsterDistance, totalScore, current_level);
            if (selected_mode != GameModes.EXERCISE)
                SceneManager.LoadScene("MainMenu");
            else
                EndExercise();
        }
    }

    /// <summary>
    /// ENDLESS, EXERCISE and STORY load 3DMainGame; any other mode loads no scene.
    /// </summary>
    public void RestartLevel()
    {
        switch (selected_mode)
        {
            case GameModes.ENDLESS:
                SceneManager.LoadScene("3DMainGame");
                break;

            case GameModes.EXERCISE:
                SceneManager.LoadScene("3DMainGame");
                break;

            case GameModes.STORY:
                SceneManager.LoadScene("3DMainGame");
                break;
        }
    }



    #endregion
}
