/*
 * Drives the end of the story: finishing level four leads through the intermission to the boss,
 * which right answers defeat and wrong answers plus a timeout lose. Answers are arrow keys; keys
 * maps a Direction's number to its key name, and Answer waits for a new problem before pressing
 * the right key or a wrong one. GameObject finds an object by name among all Transforms, and
 * Alpha, Health and Animator read that object's components.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FinaleTests : Play
{
    static readonly string[] keys = { "up", "right", "down", "left" };

    [Fact]
    public void AfterLevelFourTheIntermissionLeadsToTheBossAndCanBeSkippedOnceSeen()
    {
        FileHandler.SetInt("CurrentLevel", 4);
        Load("3DMainGame");
        for (int room = 0; room < 5; room++)
        {
            Until(() => Find<TimerBar>().started);
            Do("key " + keys[(int)Find<GameManager>().correctDirection]);
        }
        Until(() => Shown("Next"));
        Do("click Next");
        Assert.Equal("Intermission", SceneManager.GetActiveScene().name);

        Transform player = Find<PlayerMovement>().transform.GetChild(0);
        Until(() => player.position.z < -2.5f);
        Until(() => Alpha("Screen1") > 0.9f);
        Until(() => SceneManager.GetActiveScene().name == "Boss");

        // Seen once: a click during the screens shows the skip panel, and Jump skips the second one.
        Load("Intermission");
        Until(() => Alpha("Screen1") > 0.1f);
        Do("tap 960 540");
        Frames(0.1f);
        Do("click Jump");
        Until(() => SceneManager.GetActiveScene().name == "Boss" || Alpha("Screen2") > 0f);
        Assert.Equal("Boss", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RightAnswersBringTheMonsterDownAndWinTheFinale()
    {
        for (int level = 1; level < 5; level++)
        {
            LevelManager.Instance.UnlockLevel(level, Difficulty.EASY);
        }
        FileHandler.SetInt("CurrentLevel", 5);
        Load("Boss");
        HealthBar monster = Health("MonsterHealth");
        Animator monsterAnimator = Animator("Monster");
        for (int hit = 0; hit < 5; hit++)
        {
            Answer(true);
            // The hit from the key just pressed is not counted yet, so this reads the points left
            // after the earlier hits: 5 before the first answer, 1 before the fifth. HalfLife is
            // expected from the fourth answer on, when 2 remain.
            Assert.Equal(5 - hit, monster.currentHP);
            Assert.Equal(hit >= 3, monsterAnimator.GetBool("HalfLife"));
        }
        Until(() => monsterAnimator.GetBool("Ended") && Shown("Next"));
        Assert.Equal(0, monster.currentHP);
        // The win gives story level 4 on easy five coins, which the story menu later shows as 5 of
        // 25.
        Assert.Equal(5, LevelManager.Instance.GetLevel(4, Difficulty.EASY).coinsGained);

        Do("click Next");
        Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        Until(() => SceneManager.GetActiveScene().name == "MainMenu", 60f);
        Do("click Play");
        Do("click Story");
        Do("click Easy");
        Assert.Equal("5/25", Find<StoryMenu>().coinCounter.text);
    }

    [Fact]
    public void WrongAnswersAndATimeoutLoseTheFightAndRetryStartsItAgain()
    {
        FileHandler.SetInt("CurrentLevel", 5);
        Load("Boss");
        HealthBar player = Health("PlayerHealth");
        GameObject("Arena").transform.position = new Vector3(5f, 0f, 0f); // the explorer runs in the arena's space
        Until(() => Find<TimerBar>().started);
        // The opposite of the correct side when it is left, and left otherwise, so the answer is
        // always wrong and the player falls from 3 points to 2.
        Do("key " + (Find<BossManager>().correctDirection == Direction.LEFT ? "right" : "left"));
        Until(() => player.currentHP == 2);
        Until(() => Find<TimerBar>().started);
        // The next problem is left to time out, which costs the second point.
        Until(() => player.currentHP == 1);
        Answer(false);
        Until(() => Shown("Retry"));
        Assert.Equal(5, Health("MonsterHealth").currentHP);
        Assert.Equal("AltGameOver", GameObject("GameOverScreen").GetComponent<Image>().sprite.name);

        Do("click Retry");
        Frames(Step);
        Assert.Equal("Boss", SceneManager.GetActiveScene().name);
        Assert.Equal(3, Health("PlayerHealth").currentHP);
    }

    /// <summary>
    /// Waits for the next problem, so the last answer's move has ended, then answers it.
    /// </summary>
    static void Answer(bool right)
    {
        Until(() => Find<TimerBar>().started);
        int correct = (int)Find<BossManager>().correctDirection;
        // correct % 3 + 1 always differs from correct: 0 gives 1, 1 gives 2, 2 gives 3, 3 gives 1.
        Do("key " + keys[right ? correct : correct % 3 + 1]);
    }

    static GameObject GameObject(string name)
    {
        foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
        {
            if (t.name == name)
            {
                return t.gameObject;
            }
        }
        // Null when no object has the name, so Alpha, Health and Animator then throw
        // NullReferenceException.
        return null;
    }

    static float Alpha(string name) => GameObject(name).GetComponent<CanvasGroup>().alpha;
    static HealthBar Health(string name) => GameObject(name).GetComponent<HealthBar>();
    static Animator Animator(string name) => GameObject(name).GetComponent<Animator>();
}
