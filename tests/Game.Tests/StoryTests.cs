/*
 * Plays whole sessions through scenes and typed player commands. It covers main menu options and
 * credits, story levels through the door rooms to their reports, the story menu and difficulty
 * unlocking, being caught and retrying, endless difficulty growth, exercise mode with chosen
 * operators, pausing, screen-ratio layouts and tap directions. The helpers take a started
 * GameManager timer to mean a room is ready, and they pick doors relative to the correct door and
 * the entrance. Several tests call Restart to check what the saved preferences carry into the next
 * start.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StoryTests : Play
{
    /// <summary>
    /// Loads the main menu and waits out the intro until the Play button exists.
    /// </summary>
    static void ToStart()
    {
        Load("MainMenu");
        Until(() => Shown("Play"), 10f);
    }

    /// <summary>
    /// Read again on each use, so it follows whichever instance is current after a scene load or
    /// Restart.
    /// </summary>
    static GameManager Game => GameManager.Instance;

    static void Ready()
    {
        // A room counts as ready once the GameManager exists and its timer has started; Answer
        // waits for the timer to stop.
        Until(() => Game != null && Game.timer.started, 20f);
    }

    /// <summary>
    /// Waits for the room, then walks through the right door or the first wrong one, by key or by a
    /// tap on that side of the screen.
    /// </summary>
    static void Answer(bool right, bool tap = false)
    {
        // Waiting first means correctDirection and entrance_direction belong to the room that is
        // about to be answered.
        Ready();
        int door = (int)Game.correctDirection;
        // For a wrong answer, directions are scanned from 3 downward and the first that is neither
        // the correct door nor the entrance is taken; with correct 0 and entrance 2, door 3 is
        // chosen.
        for (int i = 3; !right; i--)
        {
            right = i != door && i != (int)Game.entrance_direction;
            door = right ? i : door;
        }
        // Points near the top, right, bottom and left edges of the 1920x1080 screen, indexed by
        // the door's Direction value.
        string[] taps = { "960 1000", "1800 540", "960 80", "100 540" };
        Do(tap ? "tap " + taps[door] : "key " + ((Direction)door).ToString().ToLower());
        // The timer stopping within a second shows that the move was taken.
        Until(() => !Game.timer.started, 1f);
    }

    [Fact]
    public void OptionsMuteKeptAfterRestartCreditsReturnWithoutIntro()
    {
        ToStart();
        Do("click Options");
        // The barred icons mark a muted channel: none show at first, and both show after clicking
        // Music and Effects.
        Assert.False(Shown("MusicBarred") || Shown("EffectsBarred"));
        Do("click Music");
        Do("click Effects");
        Assert.True(Shown("MusicBarred") && Shown("EffectsBarred"));
        // When a click gives back text, Do runs no command and returns that text.
        Assert.Equal("Clicked Privacy", Do("click Privacy"));

        // Restart keeps preferences, so both mutes must still be set at the next start.
        Restart();
        ToStart();
        Do("click Options");
        Assert.True(Shown("MusicBarred") && Shown("EffectsBarred") && Find<AudioManager>().isThemeMuted);
        Do("click Music");
        Assert.False(Shown("MusicBarred") || Find<AudioManager>().isThemeMuted);

        Do("click Credits");
        Frames(0.1f);
        // After a tenth of a second the first child of the credits must already be above -1625.
        Assert.True(Find<Credits>().transform.GetChild(0).localPosition.y > -1625f);
        // The credits lead back to MainMenu by themselves, and the check that follows shows the
        // intro is not played again.
        Until(() => SceneManager.GetActiveScene().name == "MainMenu", 10f);
        Frames(0.1f);
        Assert.True(Shown("Play") && !Shown("LogoIntro"));
    }

    [Fact]
    public void StoryFirstLevelThroughDoorsToReportThenLevelTwo()
    {
        ToStart();
        Do("click Play");
        Do("click Story");
        Assert.Equal("Introduction", SceneManager.GetActiveScene().name);
        Ready();
        Assert.Contains("+", Game.problemStatement.text);

        // Walking back through the entrance is not an answer: the timer keeps running and neither
        // Error nor Success appears.
        Do("key " + Game.entrance_direction.ToString().ToLower());
        Frames(0.1f);
        Assert.True(Game.timer.started && !Shown("Error") && !Shown("Success"));

        int distance = Game.monsterBarUI.monsterDistance;
        // Taken before answering, so the same text object can be watched as it turns green after
        // the wrong choice.
        MyText right = Game.solutions[(int)Game.correctDirection];
        Answer(false);
        Until(() => Shown("Error"), 1f);
        Until(() => right.gameObject.activeSelf && right.color.Equals(new Color(0f, 1f, 0f)), 3f);
        // A wrong answer brings the monster one step closer.
        Until(() => Game.monsterBarUI.monsterDistance == distance - 1, 5f);

        // This time the right door is chosen by a tap on its side of the screen.
        Answer(true, true);
        Until(() => Shown("Success"), 1f);
        Ready();
        // This room is left unanswered until its time runs out and TimeOver shows.
        Until(() => Shown("TimeOver"), 20f);
        Answer(true);
        Answer(true);
        Until(() => Shown("EndLevelReport(Clone)"), 10f);
        Frames(2f);
        Assert.Equal(Game.totalScore.ToString(), Find<EndLevelReport>().GetComponentsInChildren<MyText>().First(t => t.name == "Score").text);
        Assert.Equal(3, LevelManager.Instance.GetLevel(0, Difficulty.EASY).coinsGained);

        // Next moves on to level two, whose problems use "-".
        Do("click Next");
        Ready();
        Assert.Contains("-", Game.problemStatement.text);
    }

    [Fact]
    public void StoryMenuTilesPlayLevelTwoThenDifficultyUnlocked()
    {
        ToStart();
        // Coins and an unlock are set before a Restart, so the story menu builds its tiles from
        // saved data.
        LevelManager.Instance.SetLevelCoins(0, 4, Difficulty.EASY);
        LevelManager.Instance.UnlockLevel(1, Difficulty.EASY);
        Restart();
        ToStart();
        Do("click Play");
        Do("click Story");
        StoryMenu story = Find<StoryMenu>();
        // Only the unlocked levels show their titles, and the other three tiles show "???". Tile 0
        // shows one coin image for each of its 4 saved coins.
        Assert.Equal(new[] { "+", "-", "???", "???", "???" }, story.storyBoard.GetComponentsInChildren<MyText>().Select(t => t.text));
        Assert.Equal(4, story.storyBoard.GetChild(0).GetComponentsInChildren<Image>().Count(i => i.sprite.name == "Coin"));
        Assert.Equal("4/25", story.coinCounter.text);

        // Clicking the tile titled "-" starts level two, and every room's problem must use that
        // operator.
        Do("click -");
        for (int room = 0; room < 5; room++)
        {
            Answer(true);
            Assert.Contains("-", Game.problemStatement.text);
        }
        // Finishing this level unlocks EASY level 2, which, as RulesTests shows, also unlocks
        // MEDIUM, so the popup names the medium story.
        Until(() => Shown("LevelsUnlocked(Clone)"), 10f);
        Assert.Equal("storia media", Find<LevelsUnlockedPopup>().diff_text.text);
        Do("click Close");
        Frames(0.1f);
        Do("click MainMenu");
        Frames(0.1f);
        Do("click Play");
        Do("click Story");
        // Story now opens the difficulty menu, with medium enabled and hard still disabled.
        Assert.True(Shown("DiffMenu") && Find<DiffMenu>().mediumButton.interactable && !Find<DiffMenu>().hardButton.interactable);
    }

    [Fact]
    public void CaughtByMonsterReportThenRetryRestartsLevel()
    {
        ToStart();
        Do("click Play");
        Do("click Story");
        // Five wrong answers let the monster, which starts 5 steps away, catch the player.
        for (int room = 0; room < 5; room++)
        {
            Answer(false);
        }
        Until(() => Shown("GameOverReport(Clone)"), 10f);
        Assert.Equal(Game.totalScore.ToString(), Find<GameOverReport>().GetComponentsInChildren<MyText>().First(t => t.name == "Score").text);
        Frames(1f);
        Do("click Retry");
        Ready();
        // Retry starts the same level again from room 0, with the full distance of 5 and a score
        // of zero.
        Assert.True(Game.current_room == 0 && Game.monsterBarUI.monsterDistance == 5 && Game.totalScore == 0);
        Assert.Contains("+", Game.problemStatement.text);
    }

    /// <summary>
    /// Reads GameManager's private local_diff through reflection.
    /// </summary>
    static int LocalDiff => (int)typeof(GameManager).GetField("local_diff", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);

    [Fact]
    public void EndlessGrowsHarderUntilCaughtRetryIsNewGameMainMenuLeaves()
    {
        ToStart();
        Do("click Play");
        Do("click Endless");
        Assert.True(Shown("DiffMenu"));
        Do("click Hard");
        Ready();
        // Hard starts endless at 10, and two right answers raise it to 16.
        Assert.Equal(10, LocalDiff);
        Answer(true);
        Answer(true);
        Assert.Equal(16, LocalDiff);
        // Two wrong answers are enough to be caught on Hard, where the distance starts at 2.
        Answer(false);
        Answer(false);
        Until(() => Shown("GameOverReport(Clone)"), 10f);
        Frames(1f);
        Do("click Retry");
        Ready();
        // Retry is a new game: the difficulty is back to 10, the distance to 2 and the score to 0.
        Assert.True(LocalDiff == 10 && Game.monsterBarUI.monsterDistance == 2 && Game.totalScore == 0);
        Answer(false);
        Answer(false);
        Until(() => Shown("GameOverReport(Clone)"), 10f);
        Frames(1f);
        Do("click MainMenu");
        Frames(0.1f);
        Assert.True(Shown("StartScreen"));
    }

    [Fact]
    public void ExerciseChosenOperatorsTenProblemsReportWithBadges()
    {
        ToStart();
        Do("click Play");
        Do("click Exercise");
        // Forward is refused while no operator is chosen. Sum is then clicked twice, which leaves
        // only Mult, so every problem must contain " x ".
        Assert.Equal("Forward is off", Do("click Forward"));
        Do("click Sum");
        Do("click Mult");
        Do("click Sum");
        Do("click Forward");
        Do("click Easy");
        for (int room = 0; room < 10; room++)
        {
            Ready();
            Assert.Contains(" x ", Game.problemStatement.text);
            Answer(room < 7);
        }
        Until(() => Shown("EndGameReport(Clone)"), 10f);
        // Seven right answers out of ten earn 3 full badges.
        Assert.Equal(3, Find<EndGameReport>().GetComponentsInChildren<Image>().Count(i => i.sprite.name == "BadgeFull"));
        CanvasGroup[] panels = Find<EndGameReport>().GetComponentsInChildren<CanvasGroup>();
        // The report's panels fade in, and Retry is clicked only once every panel is fully opaque.
        Until(() => panels.All(p => p.alpha == 1f), 5f);
        Do("click Retry");
        Ready();
        Assert.False(Shown("EndGameReport(Clone)"));
        Do("click Pause");
        Do("click MainMenu");
        // Leaving from the pause menu in exercise mode still shows the end report before going to
        // the main menu.
        Until(() => Shown("EndGameReport(Clone)"), 1f);
        Do("click MainMenu");
        Frames(0.1f);
        Assert.True(Shown("StartScreen"));
    }

    [Fact]
    public void PauseStopsTimerAndInputOptionsMuteResumeGoesOn()
    {
        ToStart();
        Do("click Play");
        Do("click Story");
        Ready();
        Do("click Pause");
        float left = Game.timer.timeLeft;
        Do("key " + Game.correctDirection.ToString().ToLower());
        Frames(1f);
        // While paused the timer stays frozen and the key for the correct door is ignored, so
        // timeLeft is unchanged a second later.
        Assert.True(left == Game.timer.timeLeft && Shown("PauseMenu"));
        Do("click Options");
        Frames(1f);
        // When open, the in-game options panel holds the music button at y = 100.
        Assert.Equal(100f, Find<InGameOptions>().music.transform.localPosition.y);
        Do("click Options");
        Do("click Options"); // open again while closing: it goes back out without turning
        Transform music = Find<InGameOptions>().music.transform;
        float y = music.localPosition.y;
        // On every frame the button's y must stay at or above the previous frame's value until it
        // reaches 100.
        Until(() => { Assert.True(music.localPosition.y >= y, "turned back"); y = music.localPosition.y; return y == 100f; }, 2f);
        Do("click Music");
        Do("click Effects");
        Assert.True(Shown("MusicBarred") && Find<AudioManager>().isThemeMuted && Find<AudioManager>().isSFXMuted);
        Do("click Resume");
        Frames(1f);
        // After Resume the timer runs again, and the key pressed during the pause had no effect,
        // so no Success shows.
        Assert.True(Game.timer.timeLeft < left && !Shown("Success"));
        Do("click Pause");
        Do("click MainMenu");
        Frames(0.1f);
        Assert.True(Shown("StartScreen"));
    }

    /// <summary>
    /// Each row gives a resolution, the ratio suffix shared by the intro clip and the camera, the
    /// menu background's height, the wide logo's scale and the room mesh's x scale: 4:3 at
    /// 1600x1200 and 16:9 at 1920x1080.
    /// </summary>
    [Theory]
    [InlineData(1600, 1200, "43", 900f, 1f, 0.75f)]
    [InlineData(1920, 1080, "169", 0f, 0.9f, 1f)]
    public void ScreenRatioPicksCameraAndSizesMenuAndRoom(int width, int height, string ratio, float background, float logo, float room)
    {
        // Replaces the 1920x1080 that Play's constructor set, before the scene loads.
        Screen.SetResolution(width, height, true);
        Load("MainMenu");
        Frames(0.1f);
        Assert.Equal("Ratio" + ratio, Find<MainMenu>().logoIntro.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name);
        Assert.Equal(background, Find<MainMenu>().background.transform.sizeDelta.y);
        Assert.Equal(logo, Find<MainMenu>().logo_wide.transform.localScale.x);
        Until(() => Shown("Play"), 10f);
        Do("click Play");
        Do("click Endless");
        Do("click Easy");
        Ready();
        Assert.True(Shown("Camera" + ratio) && Camera.main.name == "Camera" + ratio);
        // Compared to three decimal places.
        Assert.Equal(room, Game.room_mesh.transform.localScale.x, 3);
    }

    [Fact]
    public void TapRightOfCentreBelowTheDiagonalPicksTheRightDoor()
    {
        // The mode is read from preferences, so loading the game scene directly starts an endless
        // round.
        FileHandler.SetInt("Mode", (int)GameModes.ENDLESS);
        Load("3DMainGame");
        Until(() => Find<TimerBar>().started);

        // Viewport (0.95, 0.8) less the centre is (0.45, 0.3): below y = x, above y = -x.
        Do("tap 1824 864");
        // 1824 and 864 are 0.95 and 0.8 of the 1920x1080 set by Play, and those diagonal tests put
        // the tap in the RIGHT sector.
        Assert.True(InputManager.Instance.DirectionSelected(Direction.RIGHT));
    }
}
