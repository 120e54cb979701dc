using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the boss fight: the finale's problems on the right, down and left doors, each answer moving
/// the explorer through BossCombat and taking health from the monster or the player, until one of
/// them has none left.
/// </summary>
public class BossManager : MonoBehaviour
{
    [SerializeField] private BossCombat combat;
    [SerializeField] private HealthBar monsterHealth;
    [SerializeField] private HealthBar playerHealth;
    [SerializeField] private TimerBar timer;
    [SerializeField] private RoomGenerator generator;
    [SerializeField] private MyText problemStatement;
    /// <summary>
    /// The answer labels on the right, down and left doors.
    /// </summary>
    [SerializeField] private MyText[] solutions = new MyText[3];
    [SerializeField] private GameObject endLevelReportPrefab;
    [SerializeField] private GameObject gameOverReportPrefab;
    [SerializeField] private int playerLives = 3;
    public Direction correctDirection;

    private Difficulty difficulty;
    private bool timeOut;
    private int problemsSolved;
    private int problemsPassed;
    private int score;

    void Start()
    {
        timer.LinkTimeOut(TimerOut, true);
        StartCoroutine("Fight");
    }

    void TimerOut()
    {
        timeOut = true;
    }

    IEnumerator Fight()
    {
        // The wall breaking leads into the monster theme.
        Singleton<AudioManager>.Instance.PlaySound(Sound.WALL_BREAK);
        difficulty = (Difficulty)FileHandler.GetInt("Diff");
        List<ProblemInput> problems = JSONHandler.LoadLevel(5)[0];
        monsterHealth.Init(problems.Count);
        playerHealth.Init(playerLives);

        combat.BeginEncounter();
        yield return new WaitUntil(() => !combat.isMoving);

        // The finale's problems come round again until the monster or the player is out of health.
        for (int n = 0; ; n++)
        {
            RoomData problem = generator.GenerateRoom(problems[n % problems.Count], difficulty);
            problemStatement.text = problem.text;
            for (int index = 0; index < 3; index++)
            {
                solutions[index].text = problem.solutions[index].text;
            }
            correctDirection = (Direction)(problem.correct + 1);

            timeOut = false;
            timer.Reset();
            timer.Init(problem.GetTime(difficulty));
            timer.SetState(true);
            Direction chosen = Direction.UP;
            while (chosen == Direction.UP && !timeOut)
            {
                yield return null;
                for (int i = (int)Direction.RIGHT; i <= (int)Direction.LEFT; i++)
                {
                    if (InputManager.Instance.DirectionSelected((Direction)i))
                    {
                        chosen = (Direction)i;
                    }
                }
            }
            timer.SetState(false);

            bool correct = !timeOut && chosen == correctDirection;
            problemsPassed++;
            if (correct)
            {
                problemsSolved++;
                score += (int)(100 * timer.normalTimeLeft);
            }
            HealthBar hit = correct ? monsterHealth : playerHealth;
            bool dead = correct && monsterHealth.currentHP == 1;
            bool playerDead = !correct && playerHealth.currentHP == 1;
            bool halfLife = 2 * (monsterHealth.currentHP - (correct ? 1 : 0)) <= monsterHealth.maxHP;

            combat.Move(chosen, correctDirection, timeOut, correct, halfLife, dead, playerDead);
            yield return new WaitUntil(() => combat.hpChangeMoment);
            hit.ChangeHealth();
            yield return new WaitUntil(() => !combat.isMoving);

            if (dead)
            {
                Victory();
                yield break;
            }
            if (playerDead)
            {
                Defeat();
                yield break;
            }
        }
    }

    /// <summary>
    /// Records the finale's coins and unlocks the next level as GameManager.EndLevel does; Next goes
    /// on to the credits.
    /// </summary>
    void Victory()
    {
        Singleton<AudioManager>.Instance.PlaySound(Sound.VICTORY, true, true);
        int level = FileHandler.GetInt("CurrentLevel");
        GameObject report = Instantiate(endLevelReportPrefab);
        report.transform.localScale = Vector3.one;
        int coins = report.GetComponent<EndLevelReport>().InitReport(problemsSolved, problemsPassed, timer.totalElapsed, score, playerHealth.currentHP == 1, LoadCredits);
        Singleton<LevelManager>.Instance.SetLevelCoins(level - 1, coins, difficulty);
        Singleton<LevelManager>.Instance.UnlockLevel(level, difficulty);
    }

    void Defeat()
    {
        GameObject report = Instantiate(gameOverReportPrefab);
        report.transform.localScale = Vector3.one;
        report.GetComponent<GameOverReport>().InitReport(score, Retry, true);
        Singleton<AudioManager>.Instance.PlaySound(Sound.GAME_OVER, true, true);
    }

    void LoadCredits()
    {
        SceneManager.LoadScene("Credits");
    }

    void Retry()
    {
        SceneManager.LoadScene("Boss");
    }
}
