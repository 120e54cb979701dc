/*
 * Plays scenes through the host frame loop and checks behaviour that depends on timing: the menu's
 * intro sound handing over to its theme, the level timer, the black screen fading around a pause
 * and an answer, the monster stepping closer, and an animator ending after its exit state. Each
 * test loads a scene (Game sets story level 1 first), waits on a condition with Until or runs
 * Frames of game time, then asserts on component state, with Step as the tolerance on when
 * something happened.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EngineTests : Play
{
    static Transform Named(string name)
    {
        // Takes the first Transform with exactly this name; First throws when none has it.
        return Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().First(t => t.name == name);
    }

    /// <summary>
    /// The game scene on the first story level, as the menu starts it.
    /// </summary>
    static void Game()
    {
        FileHandler.SetInt("CurrentLevel", 1);
        Load("3DMainGame");
    }

    [Fact]
    public void IntroEffectLeadsIntoMenuThemeOnlyWhenItEnds()
    {
        Load("MainMenu");
        AudioSource[] sources = Find<AudioManager>().GetComponents<AudioSource>(); // theme, effects
        Until(() => sources[1].isPlaying && sources[1].clip.name == "GEM_CRACKING", 10f);
        // The theme must start within one Step after the effect clip runs out: with the effect
        // seen playing at 3.0 s and a 2.5 s clip, between 5.5 s and 5.5 s + Step.
        float end = Time.time + sources[1].clip.length;
        Until(() => sources[0].isPlaying);
        Assert.InRange(Time.time, end, end + Step);
        Assert.Equal("MENU_THEME", sources[0].clip.name);
    }

    [Fact]
    public void TimerCallsTimeoutWhenTimeIsUpAndTheGameStopsIt()
    {
        Game();
        TimerBar timer = Find<TimerBar>();
        int calls = 0;
        timer.LinkTimeOut(() => calls++);
        Until(() => timer.started);
        float due = Time.time + timer.timeLeft;
        Until(() => calls > 0);
        Assert.InRange(Time.time, due - Step, due + Step);
        Frames(0.5f);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void BlackScreenFadesInHoldsWhilePausedAndFadesOutAfterAnAnswer()
    {
        Game();
        Image black = Find<Fading>().GetComponent<Image>();
        Frames(0.2f);
        Do("click Pause");
        float held = black.color.a;
        Frames(1f);
        Assert.Equal(held, black.color.a);
        Assert.InRange(held, 0.1f, 0.95f);
        Do("click Resume");
        Until(() => !black.gameObject.activeSelf, 5f);
        Assert.True(black.color.a <= 0.05f);
        Do("key up");
        Until(() => black.gameObject.activeSelf && black.color.a >= 0.95f, 10f);
    }

    [Fact]
    public void MonsterStepsOneCellCloserOnWrongAnswerAndStaysOnRightOne()
    {
        Game();
        Frames(0.1f);
        MonsterBar bar = Find<MonsterBar>();
        Transform monster = Named("Monster"), cells = Named("Cells");
        int distance = bar.monsterDistance;
        bar.StartCycle(false);
        Until(() => !bar.isMoving, 10f);
        Assert.Equal(distance - 1, bar.monsterDistance);
        // The monster is expected beside child 5 - distance of Cells, so at distance 3 it stands
        // by child 2.
        Assert.True(Vector3.Distance(cells.GetChild(5 - bar.monsterDistance).localPosition, monster.localPosition) < 0.5f);
        Vector3 at = monster.localPosition;
        bar.StartCycle(true);
        Until(() => !bar.isMoving, 10f);
        Assert.Equal(distance - 1, bar.monsterDistance);
        Assert.Equal(at, monster.localPosition);
    }

    [Fact]
    public void LeavingTheStateEndsTheAnimator()
    {
        Animator monster = new GameObject("Monster").AddComponent<Animator>();
        monster.AddState("Death", 0.5f, "DeathPosition", new ExitStatus());
        monster.AddState("DeathPosition");
        Frames(0.4f);
        Assert.False(monster.GetBool("Ended"));
        Frames(0.2f);
        Assert.True(monster.GetBool("Ended"));
        Assert.Equal(0f, monster.speed);
    }
}
