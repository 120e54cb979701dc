using System;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HomeworkTests : Play, IDisposable
{
    GameServer server;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public HomeworkTests()
    {
        // Set in the constructor, so the buffer catches everything from the first step; xUnit
        // builds a new instance for each test.
        Console.SetOut(log);
    }

    // No script may throw on the way (the engine only logs what a script throws).
    public void Dispose()
    {
        server?.Stop();
        // The console is restored before the assert, so a failed check does not leave later output
        // going into this buffer.
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    void Serve()
    {
        // Port 0 lets the system choose a free port; server.Url is then the address handed to the
        // game through DOMAIN_URL.
        server = GameServer.Start("http://127.0.0.1:0/");
        Environment.SetEnvironmentVariable("DOMAIN_URL", server.Url);
    }

    // A new start of the program, on the start screen.
    static void Begin()
    {
        Restart();
        Load("MainMenu");
        Until(() => Shown("Play"), 10f);
    }

    // A new start, then Play and Homework.
    static void ToHomework()
    {
        Begin();
        Do("click Play");
        Do("click Homework");
    }

    static void Login(string user, string password)
    {
        Do("type User " + user);
        Do("type Password " + password);
        Do("click Login");
    }

    // The server answers in real time: frames of no game time until it has.
    static void Await(Func<bool> condition)
    {
        for (var clock = System.Diagnostics.Stopwatch.StartNew(); !condition(); Engine.Frame(0f))
        {
            // Fails after ten seconds of real time, however many frames that took.
            Assert.True(clock.Elapsed.TotalSeconds < 10, "no answer");
        }
    }

    static string Texts(string name)
    {
        // Joins the text of every MyText with that name by commas, in the order FindObjectsOfType
        // returns them; empty when there is none.
        return string.Join(",", UnityEngine.Object.FindObjectsOfType(typeof(MyText)).Cast<MyText>().Where(t => t.name == name).Select(t => t.text));
    }

    [Fact]
    public void LoginFormRefusesNoConnectionWrongAndEmptyThenGoesOn()
    {
        for (int start = 0; start < 2; start++)
        {
            ToHomework();
            Assert.True(Shown("LoginScreen") && !Shown("ModeMenu"));
            // The first pass checks the no-connection message and then starts the server; the
            // second pass opens the form again with the server running for the logins below.
            if (start == 0)
            {
                Login("anna", "anna1"); // the closed port: no server
                Assert.Equal("Niente connessione!", Texts("Message"));
                Serve();
            }
        }
        foreach (string user in new[] { "anna", "" })
        {
            // A known user with a wrong password and an empty user with an empty password both get
            // the same error pop-up, which Ok closes.
            Login(user, user == "" ? "" : "wrong");
            Assert.True(Shown("LoginScreen") && Texts("Message2") == "sbagliati!");
            Do("click Ok");
            Assert.False(Shown("PopUp(Clone)"));
        }
        Login("anna", "anna1");
        Until(() => Shown("ClassSelect"), 1f);
        Assert.False(Shown("LoginScreen"));
    }

    [Fact]
    public void TwoClassesAskForOneOneClassGoesStraightToItsLessons()
    {
        Serve();
        ToHomework();
        Login("anna", "anna1");
        Until(() => Shown("ClassSelect"), 1f);
        Assert.Equal("Class 3A,Math Club", Texts("Name"));
        Do("click Down"); // three or fewer: no scrolling
        Assert.Equal("Class 3A,Math Club", Texts("Name"));
        // Until a class is picked, clicking Select gives this answer instead of moving on.
        Assert.Equal("Select is off", Player.Click("Select"));
        Do("click Math Club");
        Do("click Select");
        Until(() => Shown("LessonSelect"), 1f);
        Assert.Equal("Times tables,Divisions", Texts("Name"));
        Do("click Divisions");
        Do("click Select");
        Until(() => SceneManager.GetActiveScene().name == "3DMainGame" && Find<GameManager>() != null, 2f);
        Assert.Equal("24 : 6 = ?", Find<GameManager>().problemStatement.text);

        PlayerPrefs.DeleteAll();
        ToHomework();
        Login("marco", "marco1");
        // With marco's one class, the class list is skipped and his lessons come straight away.
        Until(() => Shown("LessonSelect"), 1f);
        Assert.Equal("Additions,Subtractions", Texts("Name"));
        Assert.False(Shown("ClassSelect"));

        // The server becomes unreachable before the lesson is chosen, so the choice fails with the
        // no-connection message and the menu stays on the lesson list.
        Environment.SetEnvironmentVariable("DOMAIN_URL", "http://127.0.0.1:9/");
        Do("click Additions");
        Do("click Select");
        Assert.Equal("Niente connessione!", Texts("Message"));
        Assert.True(Shown("LessonSelect") && SceneManager.GetActiveScene().name == "MainMenu");
    }

    // Plays lesson Additions (marco's one class), picking these answers in turn; from a room past
    // the first, it goes on in the open session. What is chosen runs once the lesson's map has come.
    void PlayAdditions(int rooms, int from = 0, Action chosen = null)
    {
        string[] problems = { "12 + 7 = ?", "25 + 16 = ?", "8 + 9 = ?", "33 + 48 = ?" };
        string[][] answers = { new[] { "19", "18", "21" }, new[] { "39", "31", "41" }, new[] { "16", "17", "18" }, new[] { "71", "82", "81" } };
        // 19, 17 and 81 are right sums, while 39 is wrong for 25 + 16, which matches the reported
        // True, False, True, True.
        string[] picks = { "19", "39", "17", "81" };
        if (from == 0)
        {
            Until(() => Shown("LessonSelect"), 1f);
            Await(() => !NetworkManager.Instance.isSendingData); // a first login's root password fetch
            // The count the server's session list reaches once this lesson's session is opened.
            int opened = server.Sessions.Count + 1;
            Do("click Additions");
            Player.Click("Select");
            chosen?.Invoke();
            Engine.Frame(Step);
            Await(() => server.Sessions.Count == opened && !NetworkManager.Instance.isSendingData); // the session is open
        }
        for (int i = from; i < rooms; i++)
        {
            Until(() => Find<TimerBar>() != null && Find<TimerBar>().started, 10f);
            Assert.Equal(problems[i], Texts("Problem"));
            string[] sides = { "Up", "Right", "Down", "Left" };
            string[] shown = sides.Select(s => Texts("Answer" + s)).ToArray();
            // Answers may sit on any side and some sides are empty, so both lists are compared
            // sorted, with empty labels left out.
            Assert.Equal(answers[i].OrderBy(a => a), shown.Where(a => a != "").OrderBy(a => a));
            Do("key " + sides[Array.IndexOf(shown, picks[i])]);
            Until(() => !Find<TimerBar>().started, 1f);
        }
    }

    [Fact]
    public void HomeworkPlaysTheLessonAndReportsEachAnswerInItsSession()
    {
        Serve();
        ToHomework();
        Login("marco", "marco1");
        PlayAdditions(4);
        Until(() => Shown("EndGameReport(Clone)"), 10f);
        // The stop request comes over the network, so it is awaited in real time after the report
        // shows.
        Await(() => server.Stopped.Count == 1);
        string session = server.Sessions.Single()["id"];
        Assert.Equal(session, server.Stopped[0]["session_id"]);
        Assert.Equal(new[] { "1011:True", "1021:False", "1032:True", "1043:True" }, server.Statistics.Select(s => s["answer_id"] + ":" + s["Correct"]));
        int[] times = { 20, 25, 15, 30 };
        for (int i = 0; i < 4; i++)
        {
            // Time is sent as text with a dot, so it is parsed with the invariant culture; each
            // value must be at most the room's time and less than half a second under it, for
            // example above 19.5 and up to 20 in the first room.
            float left = float.Parse(server.Statistics[i]["Time"], System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(server.Statistics[i]["session_id"] == session && left <= times[i] && left > times[i] - 0.5f);
        }

        // Again, left through the pause menu after one answer.
        Do("click MainMenu");
        Until(() => Shown("Play"), 2f);
        Do("click Play");
        Do("click Homework");
        // With its first room on a floor of its own, the lesson goes on to the second floor.
        PlayAdditions(2, 0, () =>
        {
            string map = FileHandler.GetString("Map");
            // The first "\n[0]" in the map becomes "\n[1]": Remove drops its four characters and
            // Insert puts the new ones at the same place; without a match IndexOf gives -1 and
            // Remove throws.
            int cut = map.IndexOf("\n[0]");
            FileHandler.SetString("Map", map.Remove(cut, 4).Insert(cut, "\n[1]"));
        });
        // Two rooms in, the level has not ended: there is no level report and no CurrentLevel
        // saved.
        Assert.False(Shown("EndLevelReport(Clone)") || FileHandler.HasKey("CurrentLevel"));
        Do("click Pause");
        Do("click MainMenu");
        Until(() => Shown("StartScreen"), 1f);
        Await(() => server.Stopped.Count == 2);
        Assert.Equal(server.Sessions[1]["id"], server.Stopped[1]["session_id"]);
        Assert.Equal(server.Sessions[1]["id"], server.Statistics.Last()["session_id"]);
        // Four answers from the first run and two from the second.
        Assert.Equal(6, server.Statistics.Count);
    }

    [Fact]
    public void SessionStartedWhileTheServerIsAwayIsSentAgainAFewSecondsApart()
    {
        Serve();
        ToHomework();
        Login("marco", "marco1");
        PlayAdditions(1, 0, () =>
        {
            // The server goes away just as the lesson starts; half a second of real time lets the
            // session's send fail, and exactly one failure is logged.
            server.Stop();
            for (var clock = System.Diagnostics.Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 0.5; Engine.Frame(0f))
            {
            }
            Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("WWW Error"));
            // Restarted on the same address; six seconds of game time then give the session time
            // to be sent again.
            server = GameServer.Start(server.Url);
            Frames(6f);
        });
        Await(() => server.Statistics.Count == 1);
        Assert.Equal(server.Sessions.Single()["id"], server.Statistics[0]["session_id"]);
    }

    // With the server, a new start that saves two users: marco, then anna.
    void SaveMarcoAndAnna()
    {
        Serve();
        Begin();
        // Logs in through NetworkManager directly, without the forms; the error it returns is not
        // checked.
        NetworkManager.Instance.Login("marco", "marco1", out NetErrors error);
        NetworkManager.Instance.Login("anna", "anna1", out error);
    }

    [Fact]
    public void SessionKeepsItsUserPastTheRootPasswordRound()
    {
        SaveMarcoAndAnna();
        ToHomework();
        Do("click marco");
        PlayAdditions(1);
        Do("click Pause");
        int fetched = server.Requests.Count(r => r == "getRootPass.php");
        // One frame of 600 s of game time sets off the refetch; two more getRootPass.php requests,
        // one for each saved user, are then awaited.
        Engine.Frame(600f); // the saved users' root passwords are fetched again
        Await(() => server.Requests.Count(r => r == "getRootPass.php") == fetched + 2 && !NetworkManager.Instance.isSendingData);
        Do("click Resume");
        PlayAdditions(2, 1);
        Await(() => server.Statistics.Count == 2);
        // Both answers, before and after the refetch, still carry marco's user, class and lesson
        // ids.
        Assert.All(server.Statistics, s => Assert.True(s["us_name"] == "marco" && s["cl_id"] == "11" && s["les_id"] == "21"));
    }

    [Fact]
    public void ChosenSavedUserOfflineShowsTheErrorAndTheLoginForm()
    {
        SaveMarcoAndAnna();
        Environment.SetEnvironmentVariable("DOMAIN_URL", "http://127.0.0.1:9/");
        ToHomework();
        Do("click anna");
        Assert.Equal("Niente connessione!", Texts("Message"));
        Assert.True(Shown("LoginScreen") && !Shown("UserMenu"));
    }

    [Fact]
    public void SavedUsersLogInByThemselvesOrAreListedAndCanBeRemoved()
    {
        Serve();
        foreach (string user in new[] { "marco", "anna", "prof" })
        {
            Begin();
            Do("click Options");
            Do("click Users");
            Do("click Add");
            Assert.True(Shown("LoginScreen"));
            Login(user, user + "1");
            // marco has one class and goes straight to his lessons, while anna and prof get the
            // class list.
            Until(() => Shown(user == "marco" ? "LessonSelect" : "ClassSelect"), 1f);
            if (user == "marco")
            {
                // marco, now saved, gets his lessons on the next visit to Homework without the
                // login form.
                ToHomework();
                Assert.False(Shown("LoginScreen"));
                Until(() => Shown("LessonSelect"), 1f);
            }
        }
        ToHomework();
        Assert.Equal("marco,anna", Texts("Name"));
        Do("click anna");
        Until(() => Shown("ClassSelect"), 1f);

        Begin();
        Do("click Options");
        Do("click Users");
        // Two names show on the first page, and Right leads to prof on the next.
        Assert.True(Texts("Name") == "marco,anna" && Shown("Right") && !Shown("Left"));
        Do("click Right");
        Assert.True(Texts("Name") == "prof" && Shown("Left"));
        Do("click Remove");
        Do("click prof");
        Assert.Equal("", Texts("Name"));

        Begin();
        Do("click Options");
        Do("click Users");
        // After prof's removal only two users remain, so there is no next page.
        Assert.True(Texts("Name") == "marco,anna" && !Shown("Right"));
    }

    [Fact]
    public void RootPasswordsOfSavedUsersAreFetchedAtStartAndChecked()
    {
        Serve();
        Begin();
        NetworkManager.Instance.Login("anna", "anna1", out NetErrors error);
        NetworkManager.Instance.Login("prof", "prof1", out error);
        Restart();
        Load("MainMenu");
        NetworkManager.Instance.Login("marco", "marco1", out error); // one more user while they are fetched
        // anna and prof are the first two saved users, at index 0 and 1; marco is added after
        // them.
        User anna = NetworkManager.Instance.GetUsers[0], prof = NetworkManager.Instance.GetUsers[1];
        Await(() => anna.root_pass.Contains(':') && prof.root_pass.Contains(':'));
        Assert.True(anna.CheckRootPass("annaroot") && prof.CheckRootPass("profroot"));
        Assert.False(anna.CheckRootPass("profroot") || prof.CheckRootPass("prof1"));

        NetworkManager.Instance.Login("anna", "anna1", out error); // the login's own answer is kept
        Assert.True(anna.CheckRootPass("annaroot") && !anna.CheckRootPass("marcoroot"));
    }

    [Fact]
    public void WhiteboardLicenceIsRefusedToStudentTeacherAndWrongPassword()
    {
        Serve();
        Begin();
        // The student and the teacher both reach the Fail screen; only the wrong password keeps
        // the licence login open with the error.
        foreach ((string user, string password) in new[] { ("anna", "anna1"), ("prof", "prof1"), ("prof", "bad") })
        {
            Do("click Options");
            Assert.Equal("Attiva LIM", Texts("Label"));
            Do("click Attiva LIM");
            Assert.True(Shown("Disclaimer") && !Shown("LIMLogin"));
            Do("click Forward");
            Login(user, password);
            if (password != "bad")
            {
                Assert.True(Shown("Fail") && !Shown("LIMLogin"));
                Do("click MainMenu");
                Frames(0.1f);
            }
        }
        Assert.True(Shown("LIMLogin") && Texts("Message2") == "sbagliati!");
        Do("click Ok");
        Do("click Back");
        Assert.Equal("Attiva LIM", Texts("Label"));
        // None of the three tries activates the licence or stores an expiry date, so Play shows
        // the usual mode menu.
        Assert.False(GlobalFlags.Instance.LIM_Activated || FileHandler.HasKey("Expire Date"));
        Do("click Back");
        Do("click Play");
        Assert.True(Shown("ModeMenu") && !Shown("AltModeMenu"));
    }
}
