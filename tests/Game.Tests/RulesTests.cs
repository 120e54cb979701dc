/*
 * Exercises the game's data and rule classes directly, mostly without loading scenes. It covers
 * encrypted preference storage, JSON round trips for levels, operators, dates and server maps,
 * level unlocking and how it persists, generated arithmetic rooms, the licence flag, the user
 * register and stored key lists. Each test relies on Play's constructor having cleared PlayerPrefs
 * and reset the static singletons. Restart stands in for a new program start, so whatever survives
 * it must come from the saved preferences.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : Play
{
    [Fact]
    public void FileHandlerStoresEncryptedAndReadsMissingKeysAsEmpty()
    {
        FileHandler.SetInt("Plain Int", 42);
        FileHandler.SetString("Plain Name", "plain value");
        // Restart clears the cached singletons and static fields, so the reads that follow must
        // come from the saved preferences, not from memory.
        Restart();
        Assert.Equal(42, FileHandler.GetInt("Plain Int"));
        Assert.Equal("plain value", FileHandler.GetString("Plain Name"));
        // This is the file Play's static constructor named in PLAYERPREFS; neither the key names
        // nor the values may appear in it as readable text.
        string saved = File.ReadAllText(Environment.GetEnvironmentVariable("PLAYERPREFS"));
        Assert.DoesNotContain("Plain", saved);
        Assert.DoesNotContain("plain value", saved);

        Assert.True(FileHandler.HasKey("Plain Name"));
        FileHandler.DeleteKey("Plain Name");
        Assert.False(FileHandler.HasKey("Plain Name"));
        // A deleted or never-set key reads back as an empty string or as zero rather than failing.
        Assert.Equal("", FileHandler.GetString("Plain Name"));
        Assert.Equal(0, FileHandler.GetInt("Missing"));
    }

    [Fact]
    public void LevelsOperatorsAndDatesRoundTrip()
    {
        // Each difficulty has its own stored list, so writing HARD afterwards must leave EASY's
        // two levels unchanged.
        JSONHandler.WriteLevels(new[] { new LevelData(false, "+", 7), new LevelData(true, "-", 0) }, Difficulty.EASY);
        JSONHandler.WriteLevels(new[] { new LevelData(true, "x", 3) }, Difficulty.HARD);
        LevelData[] easy = JSONHandler.GetLevels(Difficulty.EASY);
        Assert.Equal(new[] { "+", "-" }, easy.Select(l => l.title));
        Assert.True(!easy[0].locked && easy[0].coinsGained == 7 && easy[1].locked);
        Assert.Equal("x", JSONHandler.GetLevels(Difficulty.HARD).Single().title);

        Operators[] ops = { Operators.DIFF, Operators.DIVS };
        JSONHandler.WriteOperators(ops);
        Assert.Equal(ops, JSONHandler.GetOperators());

        // Dates are written as day|month|year without padding, so 5 March 2024 becomes "5|3|2024".
        Assert.Equal("5|3|2024", JSONHandler.DateToString(new DateTime(2024, 3, 5)));
        Assert.Equal(new DateTime(2024, 3, 5), JSONHandler.StringToDate("5|3|2024"));
        // An empty string parses to 1 January 2000 instead of failing.
        Assert.Equal(new DateTime(2000, 1, 1), JSONHandler.StringToDate(""));
    }

    [Fact]
    public void LoadMapSplitsFloorsRoomsAndAnswers()
    {
        // As the server stand-in's getExercises.php after "\n[ex]", with a second floor.
        string map = Room("101", "12 + 7 = ?", 2) + "\n[0]" + Room("102", "8 + 9 = ?", 1) + "\n[1]" + Room("201", "20 - 8 = ?", 0);
        // In the map above, each room's answers follow it after "\n[a]". The "\n[0]" and "\n[1]"
        // markers come before rooms that the assertions expect on floors 0 and 1, which gives
        // floor counts of 2 and 1.
        var floors = JSONHandler.LoadMap(map);
        Assert.Equal(new[] { 2, 1 }, floors.Select(f => f.Count));
        RoomData room = floors[0][1];
        Assert.Equal("8 + 9 = ?", room.text);
        // The room's _time of "15" is what GetTime gives for EASY, and a problem_ops of "0" reads
        // as SUM.
        Assert.Equal(15, room.GetTime(Difficulty.EASY));
        Assert.Equal(Operators.SUM, room.GetOps());
        // Room builds each answer id as the room id plus 1 to 3, so room 102 gets 1021 to 1023;
        // right = 1 marks the second of these, hence correct == 1.
        Assert.Equal(new[] { "1021", "1022", "1023" }, room.solutions.Select(a => a.id));
        Assert.Equal(1, room.correct);
        Assert.True(room.solutions[1].IsCorrect());
        Assert.Equal(2, floors[0][0].correct);
        Assert.Equal("201", floors[1][0].id);
    }

    /// <summary>
    /// Builds one room's JSON followed by three answers with the texts 10, 11 and 12; only the
    /// answer at index right is marked correct.
    /// </summary>
    static string Room(string id, string text, int right)
    {
        string s = "{\"id\":\"" + id + "\",\"text\":\"" + text + "\",\"name\":\"R\",\"class_id\":\"11\",\"creator_id\":\"3\",\"is_public\":\"0\",\"_time\":\"15\",\"problem_ops\":\"0\"}";
        for (int i = 0; i < 3; i++)
        {
            s += "\n[a]{\"id\":\"" + id + (i + 1) + "\",\"ex_id\":\"" + id + "\",\"text\":\"" + (10 + i) + "\",\"correct\":" + (i == right ? "true" : "false") + "}";
        }
        return s;
    }

    [Fact]
    public void LevelsUnlockInOrderAndTheNextDifficultyOnce()
    {
        LevelManager levels = LevelManager.Instance;
        Assert.True(levels.isLevelUnlocked(Difficulty.EASY, 0));
        Assert.False(levels.isLevelUnlocked(Difficulty.EASY, 1) || levels.isLevelUnlocked(Difficulty.MEDIUM, 0) || levels.isLevelUnlocked(Difficulty.HARD, 0));

        // Opening EASY level 1 leaves MEDIUM locked, and GetNextDiffUnlock reports no pending
        // difficulty.
        levels.UnlockLevel(1, Difficulty.EASY);
        Assert.True(levels.isLevelUnlocked(Difficulty.EASY, 1));
        Assert.False(levels.isLevelUnlocked(Difficulty.MEDIUM, 0) || levels.GetNextDiffUnlock(out _));

        // Opening EASY level 2 also opens MEDIUM level 0. GetNextDiffUnlock reports MEDIUM once,
        // and after the next unlock it returns false, so the notice is given only a single time.
        levels.UnlockLevel(2, Difficulty.EASY);
        Assert.True(levels.isLevelUnlocked(Difficulty.MEDIUM, 0));
        Assert.True(levels.GetNextDiffUnlock(out Difficulty diff) && diff == Difficulty.MEDIUM);
        levels.UnlockLevel(3, Difficulty.EASY);
        Assert.False(levels.GetNextDiffUnlock(out _));

        // Coins for a level only go up: a later 3 after a 5 is ignored.
        levels.SetLevelCoins(0, 5, Difficulty.EASY);
        levels.SetLevelCoins(0, 3, Difficulty.EASY);
        Assert.Equal(5, levels.GetLevel(0, Difficulty.EASY).coinsGained);

        // After a restart, the unlocked levels and coins come back from preferences, but the
        // one-time difficulty notice is not reported again.
        Restart();
        levels = LevelManager.Instance;
        Assert.True(levels.isLevelUnlocked(Difficulty.EASY, 3) && levels.isLevelUnlocked(Difficulty.MEDIUM, 0));
        Assert.False(levels.isLevelUnlocked(Difficulty.EASY, 4) || levels.isLevelUnlocked(Difficulty.HARD, 0));
        Assert.Equal(5, levels.GetLevelTotalCoins(Difficulty.EASY));
        Assert.False(levels.GetNextDiffUnlock(out _));

        // In the same way, opening MEDIUM level 2 opens HARD level 0, and this survives a restart.
        levels.UnlockLevel(2, Difficulty.MEDIUM);
        Restart();
        Assert.True(LevelManager.Instance.isLevelUnlocked(Difficulty.HARD, 0));

        // An old save under one key is moved to easy's own key at the next start, and kept.
        PlayerPrefs.DeleteAll();
        // The old format joins LevelData JSON strings with "[lvl]\n". Both levels here are
        // unlocked, so level 1 must read as unlocked after the move.
        FileHandler.SetString("StoryLevels", JsonUtility.ToJson(new LevelData(false, "+", 0)) + "[lvl]\n" + JsonUtility.ToJson(new LevelData(false, "-", 0)));
        Restart();
        Assert.True(LevelManager.Instance.isLevelUnlocked(Difficulty.EASY, 1));
        // A second restart shows that the moved list stands by itself once the old key is gone.
        Restart();
        Assert.True(LevelManager.Instance.isLevelUnlocked(Difficulty.EASY, 1) && !FileHandler.HasKey("StoryLevels"));
    }

    [Fact]
    public void GeneratedRoomsAreSolvedByTheRightAnswerWithTheGivenOperators()
    {
        // RoomGenerator is a component, so it is added to a new GameObject rather than
        // constructed.
        RoomGenerator generator = new GameObject().AddComponent<RoomGenerator>();
        string[] signs = { "+", "-", "x", ":" };
        // Each operator set is tried against every Difficulty value and levels 1 to 50.
        foreach (Operators[] ops in new[] { new[] { Operators.SUM }, new[] { Operators.DIFF, Operators.SUM }, new[] { Operators.MULTI }, new[] { Operators.DIVS } })
        {
            foreach (Difficulty hardness in Enum.GetValues(typeof(Difficulty)))
            {
                foreach (int level in Enumerable.Range(1, 50))
                {
                    // Only the first n_ops operators are drawn from.
                    RoomData room = generator.GenerateRoom(new ProblemInput("7", "n", level, ops, 1), hardness);
                    // With one operator in use only ops[0] is drawn, so problem_ops holds its enum
                    // number as text.
                    Assert.Equal(((int)ops[0]).ToString(), room.problem_ops);
                    Assert.Equal(3, room.solutions.Count);
                    Assert.Single(room.solutions, a => a.IsCorrect());
                    Assert.True(room.solutions[room.correct].IsCorrect());

                    // Putting the correct answer's text in place of "?" gives "x op y = z", whose
                    // tokens 0, 2 and 4 are the operands and the result; "12 + 7 = ?" with the
                    // answer 19 splits into 12, +, 7, =, 19.
                    string[] t = room.text.Replace("?", room.solutions[room.correct].text).Split(' ');
                    Assert.Equal(signs[(int)ops[0]], t[1]);
                    int x = int.Parse(t[0]), y = int.Parse(t[2]), z = int.Parse(t[4]);
                    // This is integer arithmetic, so for DIVS the check after it also requires the
                    // division to be exact.
                    Assert.Equal(z, ops[0] == Operators.SUM ? x + y : ops[0] == Operators.DIFF ? x - y : ops[0] == Operators.MULTI ? x * y : x / y);
                    Assert.True(ops[0] != Operators.DIVS || x % y == 0);
                    // No wrong answer may show the same text as the right one.
                    Assert.DoesNotContain(room.solutions, a => !a.IsCorrect() && a.text == room.solutions[room.correct].text);
                }
            }
        }
    }

    [Fact]
    public void LicenceExpiresAfterItsDayAndDeactivationOutlivesARestart()
    {
        GlobalFlags flags = Singleton<GlobalFlags>.Instance;
        Assert.False(flags.LIM || flags.LIM_Activated);
        // ActivateLim takes the expiry date: yesterday counts as expired and today does not, so
        // the licence holds through its last day.
        flags.ActivateLim(DateTime.Today.AddDays(-1));
        Assert.True(flags.isExpired());
        flags.ActivateLim(DateTime.Today);
        Assert.False(flags.isExpired());
        Assert.True(flags.LIM && flags.LIM_Activated);

        // Deactivating clears both flags and removes the saved "Expire Date" key, so a restart
        // cannot bring the licence back.
        flags.DisactivateLim();
        Assert.False(flags.LIM || flags.LIM_Activated);
        Assert.False(FileHandler.HasKey("Expire Date"));
        Restart();
        Assert.False(Singleton<GlobalFlags>.Instance.LIM_Activated);

        // A saved date already past is dropped at the next start.
        Singleton<GlobalFlags>.Instance.ActivateLim(DateTime.Today.AddDays(-1));
        // The past date was saved by ActivateLim, and it is the next start that drops both the
        // flag and the key.
        Restart();
        Assert.False(Singleton<GlobalFlags>.Instance.LIM_Activated);
        Assert.False(FileHandler.HasKey("Expire Date"));
    }

    [Fact]
    public void UsersAreReplacedBySubIdAndForgottenFromTheSavedList()
    {
        UserRegister register = new UserRegister();
        User anna = NewUser("1", "31", "anna1"), marco = NewUser("2", "32", "marco1");
        register.CheckReplace(anna);
        register.CheckReplace(marco);
        // CheckReplace matches on subus_id: the new user with sub id 31 updates anna's object in
        // place, changing password and root_pass, instead of being added as a third user.
        register.CheckReplace(NewUser("1", "31", "changed"));
        Assert.Equal(2, register.UsersCount);
        Assert.True(anna.password == "changed" && anna.root_pass == "root changed");
        // Only this explicit write saves the register; ForgetUser then works on the saved list.
        JSONHandler.WriteUsers(register.GetUsers);

        // Forgetting anna rewrites the saved users, so a fresh register reads back only marco,
        // with the fields he was saved with.
        register.ForgetUser(anna);
        UserRegister read = new UserRegister();
        Assert.Null(read.GetUserBySubID("31"));
        User back = read.GetUserBySubID("32");
        Assert.True(read.UsersCount == 1 && back.id == "2" && back.username == "user32" && back.password == "marco1");

        // Forgetting the last user deletes the "Users" key rather than keeping an empty list.
        register.ForgetUser(marco);
        Assert.False(FileHandler.HasKey("Users"));
        Assert.Equal(0, new UserRegister().UsersCount);
    }

    static User NewUser(string id, string subId, string password)
    {
        return new User { id = id, subus_id = subId, username = "user" + subId, password = password, root_pass = "root " + password };
    }

    [Fact]
    public void DecompressKeysGivesBackTheKeysCompressed()
    {
        JSONHandler.CompressKeys("k", new[] { "a", "b", "c" });
        Assert.Equal(new object[] { "a", "b", "c" }, JSONHandler.DecompressKeys("k").ToArray());
        // An empty key list round-trips to an empty sequence.
        JSONHandler.CompressKeys("k", new string[0]);
        Assert.Empty(JSONHandler.DecompressKeys("k"));
    }

    [Fact]
    public void FirstAnswerIsReadAndSetAtIndexZero()
    {
        // The arguments are in the map JSON's order: id, name, text, time, problem_ops.
        RoomData room = new RoomData("1", "r", "2 + 5 = ?", "15", "0");
        room.AddAnswer(new Answer("11", "1", "7", false));
        room.AddAnswer(new Answer("12", "1", "8", true));
        Assert.Equal("7", room.GetAnswer(0).text);
        // SetCorrect(0) must store index 0 even though the answer flagged true sits at index 1.
        room.SetCorrect(0);
        Assert.Equal(0, room.correct);
    }
}
