using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Networking;
using UnityEngine.Analytics;

/// <summary>
/// Identifiers sent with requests. AppID goes out as app_id on every call; LIMID goes out as lim
/// only when the LIM flag is set at login.
/// </summary>
public class NetworkConfig {
    public static string AppID
    {
        get
        {
            return "mathdungeon";
        }
    }

    public static string LIMID
    {
        get
        {
            return "MDLIM";
        }
    }
}

/// <summary>
/// Owns the login state and the queue of server reports. Login must succeed before the report,
/// class, lesson or exercise calls, which all read current_user and login_pars.
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
    /// <summary>
    /// This is static so the static SendEndLevelReport can reset it. It lets SendSessionReport send
    /// only once until a new game or a level end re-arms it.
    /// </summary>
    private static bool sessionEndSent = false;
    private bool _sending_data;
    private User current_user;
    private Dictionary<string, string> login_pars;
    private string current_session;
    private DataSenderFIFO fifo;//this FIFO queue is in charge of sending complete sessions
    public UserRegister u_reg;
    private NetErrors er;

    /// <summary>
    /// The DOMAIN_URL environment variable overrides the default. Every endpoint appends a script
    /// name directly, so the value must end with a slash.
    /// </summary>
    public string domain_url
    {
        get
        {
            return Environment.GetEnvironmentVariable("DOMAIN_URL") ?? "https://app.example-games.example/mathdungeon/";
        }
    }

    public string login_url
    {
        get
        {
            return domain_url + "login.php";
        }
    }

    public string classes_url
    {
        get
        {
            return domain_url + "getClasses.php";
        }
    }

    public string lessons_url
    {
        get
        {
            return domain_url + "getLesson.php";
        }
    }

    public string exercises_url
    {
        get
        {
            return domain_url + "getExercises.php";
        }
    }

    public string public_url
    {
        get
        {
            return domain_url + "getPublic.php";
        }
    }

    public string statistics_url
    {
        get
        {
            return domain_url + "statistics.php";
        }
    }

    public string rootpsw_url
    {
        get
        {
            return domain_url + "getRootPass.php";
        }
    }

    public string start_session_url
    {
        get
        {
            return domain_url + "startSession.php";
        }
    }

    public string stop_session_url
    {
        get
        {
            return domain_url + "stopSession.php";
        }
    }

    public bool isSendingData
    {
        get
        {
            return _sending_data;
        }
    }

    [SerializeField]
    public List<User> GetUsers
    {
        get
        {
            return u_reg.GetUsers;
        }
    }

    public int UsersCount
    {
        get
        {
            return u_reg.UsersCount;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // u_reg and fifo must exist before the coroutines start. StartCoroutine runs each one up
        // to its first yield, and both read these fields at once.
        u_reg = new UserRegister();
        fifo = new DataSenderFIFO();
        StartCoroutine("DataSenderCycle");
        StartCoroutine("RootPassDownloader");       
    }

    void SetError(NetErrors _error) {
        er = _error;
    }

    /// <summary>
    /// Performs a Get on the specified URL
    /// </summary>
    /// <param name="url">The URL to GET at</param>
    /// <param name="error">Represents the possible errors in GET</param>
    /// <param name="locking">Determines whether the request bocks the process until confirm return</param>
    /// <returns>A new request object</returns>
    public WWW wwwGet(string url, out NetErrors error, bool locking = true) {
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest(www, SetError));
        if (locking)
        {
            while (!www.isDone)
            {
                WaitForSeconds delay = new WaitForSeconds(0.1f);
            }
        }

        // Any failure is reported as OFFLINE. The error is read when this returns, so with locking
        // off it only reflects a request that has already finished.
        if (www.error == null)
        {
            error = NetErrors.NONE;
        }
        else
        {
            error = NetErrors.OFFLINE;
        }
        return www;
    }

    /// <summary>
    /// Performs a Post on the specified URL
    /// </summary>
    /// <param name="url">The URL to GET at</param>
    /// <param name="error">Represents the possible errors in POST</param>
    /// <param name="locking">Determines whether the request bocks the process until confirm return</param>
    /// <returns>A new request object</returns>
    public WWW wwwPost(string url, Dictionary<string, string> post, out NetErrors error, bool locking = true) {
        WWWForm form = new WWWForm();
        foreach (var item in post)
        {
            form.AddField(item.Key, item.Value);
        }
        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www, SetError));
        if (locking)
        {
            while (!www.isDone)
            {
                WaitForSeconds delay = new WaitForSeconds(0.1f);
            }
        }

        // Same mapping as wwwGet: any failure becomes OFFLINE.
        if (www.error == null)
        {
            error = NetErrors.NONE;
        }
        else
        {
            error = NetErrors.OFFLINE;
        }
        return www;
    }

    /// <summary>
    /// isSendingData stays true until the request completes. The callback then gets NONE or
    /// OFFLINE.
    /// </summary>
    IEnumerator WaitForRequest(WWW www, Action<NetErrors> error)
    {
        _sending_data = true;
        yield return www;
        _sending_data = false;
        // check for errors
        if (www.error == null)
        {
            error(NetErrors.NONE);
            Debug.Log("WWW Ok!");
        }
        else
        {
            error(NetErrors.OFFLINE);
            Debug.Log("WWW Error: " + www.error);
        }
    }

    #region Statistics
    /// <summary>
    /// Sends a Custom Analytic event
    /// </summary>
    /// <param name="name">Event Name</param>
    /// <param name="data">Dictionary data to add</param>
    public static void SendCustomEvent(string name, IDictionary<string, object> data) {
        Analytics.CustomEvent(name, data);
    }

    /// <summary>
    /// Sends Result data of a problem
    /// </summary>
    /// <param name="problem">Problem Object</param>
    /// <param name="time">time to complete</param>
    /// <param name="correct">was answered corectly or not</param>
    /// <param name="streakNumber">number of times the problem was solved/passed</param>
    /// <param name="correct_id">id of correct solution</param>
    public static void SSendProblemResult(RoomData problem, float time, bool correct, int streakNumber, string correct_id) {
        string _event = "Problem finished";
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Mode", GameManager.Instance.selected_mode);
        data.Add("Difficulty", GameManager.Instance.selected_difficulty);
        data.Add("Time", time);
        data.Add("Correct", correct);
        data.Add("Operation", problem.GetOps());
        data.Add("Problems Passed", streakNumber);
        data.Add("Version", Singleton<GlobalFlags>.Instance.version);


        SendCustomEvent(_event, data);
    }

    /// <summary>
    /// Sends Result data of a problem
    /// </summary>
    /// <param name="problem">Problem Object</param>
    /// <param name="time">time to complete</param>
    /// <param name="correct">was answered corectly or not</param>
    /// <param name="streakNumber">number of times the problem was solved/passed</param>
    /// <param name="correct_id">id of correct solution</param>
    public void SendProblemResult(RoomData problem, float time, bool correct, int streakNumber, string correct_id) {
        // The server record is only queued in homework mode, outside LIM, and for a non-teacher.
        // It needs cl_id and les_id in login_pars, set by GetLessons and GetExercise; without them
        // the lookup throws.
        if (GameManager.Instance.selected_mode == GameModes.HOMEWORK && !Singleton<GlobalFlags>.Instance.LIM && !current_user.teacher)
        {
            ProblemSolutionData data = new ProblemSolutionData(problem, correct, time, streakNumber, GameManager.Instance.selected_difficulty, GameManager.Instance.selected_mode);

            data.Add("us_name", login_pars["us_name"]  );
            data.Add("us_psw",  login_pars["us_psw"]   );
            data.Add("app_id",  NetworkConfig.AppID                      );
            data.Add("cl_id",   login_pars["cl_id"]    );
            data.Add("les_id",  login_pars["les_id"]   );
            data.Add("ex_id",   problem.id                               );
            // Captured at push time: this is the id from the latest start-session reply the send
            // cycle has processed.
            data.Add("session_id", current_session                              );
            data.Add("Time",            time.ToString()                     );
            data.Add("Correct",         correct.ToString()                  );
            data.Add("answer_id",       correct_id              );
            data.Add("Problem_Passed",  streakNumber.ToString()             );
            data.url = statistics_url;

            fifo.Push(data);
        }

        // The analytics event is sent in every mode, whether or not a server record was queued.
        string _event = "Problem finished";
        Dictionary<string, object> dataA = new Dictionary<string, object>();

        dataA.Add("Mode", GameManager.Instance.selected_mode);
        dataA.Add("Difficulty", GameManager.Instance.selected_difficulty);
        dataA.Add("Time", time);
        dataA.Add("Correct", correct);
        dataA.Add("Operation", problem.GetOps());
        dataA.Add("Problems Passed", streakNumber);
        dataA.Add("Version", Singleton<GlobalFlags>.Instance.version);

        SendCustomEvent(_event, dataA);
    }

    /// <summary>
    /// Sends Statistics data of a session
    /// </summary>
    /// <param name="solved">Problems Solved</param>
    /// <param name="passed">Problems Passed</param>
    /// <param name="endDistance">End distance from roomcamer</param>
    /// <param name="score">Total Score</param>
    /// <param name="totalLevels">Total Levels Played</param>
    public static void SSendSessionReport(int solved, int passed, int endDistance, int score, int totalLevels)
    {
        string _event = "Session Ended";
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Mode", GameManager.Instance.selected_mode);
        data.Add("Difficulty", GameManager.Instance.selected_difficulty);
        data.Add("Solved", solved);
        data.Add("Passed", passed);
        data.Add("End Distance", endDistance);
        data.Add("Score", score);
        data.Add("Levels", totalLevels);
        data.Add("Version", Singleton<GlobalFlags>.Instance.version);

        SendCustomEvent(_event, data);
    }

    /// <summary>
    /// Sends Statistics data of a session
    /// </summary>
    /// <param name="solved">Problems Solved</param>
    /// <param name="passed">Problems Passed</param>
    /// <param name="endDistance">End distance from roomcamer</param>
    /// <param name="score">Total Score</param>
    /// <param name="totalLevels">Total Levels Played</param>
    public void SendSessionReport(int solved, int passed, int endDistance, int score, int totalLevels) {
        // Only the first report after a new game or level end is handled. Repeats are dropped,
        // analytics included.
        if (sessionEndSent) {
            return;
        }
        sessionEndSent = true;
        if (GameManager.Instance.selected_mode == GameModes.HOMEWORK && !Singleton<GlobalFlags>.Instance.LIM && !current_user.teacher)
        {
            ProblemSolutionData data = new ProblemSolutionData();
            data.Add("us_name", login_pars["us_name"]  );
            data.Add("us_psw",  login_pars["us_psw"]   );
            data.Add("app_id",  NetworkConfig.AppID                      );
            data.Add("session_id", current_session   );
            data.url = stop_session_url;
            fifo.Push(data);
        }

        string _event = "Session Ended";
        Dictionary<string, object> dataA = new Dictionary<string, object>();

        dataA.Add("Mode", GameManager.Instance.selected_mode);
        dataA.Add("Difficulty", GameManager.Instance.selected_difficulty);
        dataA.Add("Solved", solved);
        dataA.Add("Passed", passed);
        dataA.Add("End Distance", endDistance);
        dataA.Add("Score", score);
        dataA.Add("Levels", totalLevels);
        dataA.Add("Version", Singleton<GlobalFlags>.Instance.version);

        SendCustomEvent(_event, dataA);
    }

    /// <summary>
    /// Sends Statistics data of a new game
    /// </summary>
    /// <param name="diff">Selected Difficulty</param>
    /// <param name="mode">Selected Mode</param>
    public static void SSendNewGameReport(Difficulty diff, GameModes mode) {
        string _event = "New Game";
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Mode", mode);
        data.Add("Difficulty", diff);
        data.Add("Version", Singleton<GlobalFlags>.Instance.version);

        SendCustomEvent(_event, data);
    }

    /// <summary>
    /// Sends Statistics data of a new game
    /// </summary>
    /// <param name="diff">Selected Difficulty</param>
    /// <param name="mode">Selected Mode</param>
    public void SendNewGameReport(Difficulty diff, GameModes mode) {
        // Re-arms SendSessionReport for the new session.
        sessionEndSent = false;
        // This check reads the saved Mode setting rather than selected_mode.
        if (FileHandler.GetInt("Mode") == (int)GameModes.HOMEWORK && !Singleton<GlobalFlags>.Instance.LIM && !current_user.teacher)
        {
            Debug.Log("Session Started");
            ProblemSolutionData data = new ProblemSolutionData();
            data.Add("us_name", login_pars["us_name"]  );
            data.Add("us_psw",  login_pars["us_psw"]   );
            data.Add("app_id",  NetworkConfig.AppID             );
            data.Add("cl_id",   login_pars["cl_id"]    );
            data.Add("less_id", login_pars["les_id"]   );
            data.url = start_session_url;
            fifo.Push(data);
        }

        string _event = "New Game";
        Dictionary<string, object> dataA = new Dictionary<string, object>();

        dataA.Add("Mode", mode);
        dataA.Add("Difficulty", diff);
        dataA.Add("Version", Singleton<GlobalFlags>.Instance.version);

        SendCustomEvent(_event, dataA);
    }


    /// <summary>
    /// Sends Statistics data of end level
    /// </summary>
    /// <param name="solved">Problems Solved</param>
    /// <param name="passed">Problems Passed</param>
    /// <param name="endDistance">End distance from roomcamer</param>
    /// <param name="score">Total Score</param>
    /// <param name="levelNumber">Total Levels Played</param>
    public static void SendEndLevelReport(int solved, int passed, int endDistance, int score, int levelNumber)
    {
        // Clears the guard so the next SendSessionReport goes out again.
        sessionEndSent = false;
        string _event = "Level Ended";
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("Mode", GameManager.Instance.selected_mode);
        data.Add("Difficulty", GameManager.Instance.selected_difficulty);
        data.Add("Solved", solved);
        data.Add("Passed", passed);
        data.Add("End Distance", endDistance);
        data.Add("Score", score);
        data.Add("Level Number", levelNumber);
        data.Add("Version", Singleton<GlobalFlags>.Instance.version);

        SendCustomEvent(_event, data);
    }

    /// <summary>
    /// Cycle in charge of sending information when necessary using the queue
    /// </summary>
    /// <returns></returns>
    IEnumerator DataSenderCycle() {
        // Items go out strictly in queue order; a later item waits until the head item is
        // accepted.
        while(true) //run infinitelly
        {
            yield return new WaitUntil(()=>
            {
                return fifo.IsNotEmpty();
            });
            ProblemSolutionData data;
            // Peek, not Pop: the item stays stored until the server accepts it, so it survives
            // failed attempts.
            data = fifo.Peek();
            Debug.Log("Sending Data");
            // The form is built once and posted again unchanged on every retry.
            WWWForm form = new WWWForm();
            Debug.Log(data.report_pars.Count);
            for (int i = 0; i < data.report_pars.Count; i++)
            {
                form.AddField(data.report_pars.Keys[i], data.report_pars.Values[i]);
            }
            WWW www;
            do {
                www = new WWW(data.url, form);
                _sending_data = true;
                yield return www;
                _sending_data = false;

                // check for errors
                if (www.error == null)
                {
                    Debug.Log("WWW Ok!: " + www.text);
                }
                else {
                    Debug.Log("WWW Error: " + www.error);
                }
                
                if (data.url == start_session_url) {
                    // A successful start reply carries session JSON after a "\n[session]" marker.
                    // Its id becomes current_session for items queued afterwards.
                    string[] entries = www.text.Split(new string[] { "\n[session]" }, StringSplitOptions.None);
                    if (entries.Length > 1)//a failed start has no session: it is sent again
                    {
                        string json = entries[1];
                        current_session = ((DatabaseElement)JsonUtility.FromJson(json, typeof(DatabaseElement))).id;
                    }
                }
                // Acceptance means the reply contains {"logged":true}. Anything else, including a
                // network error, retries after 5 seconds.
                if (!www.text.Contains("{\"logged\":true}"))
                    yield return new WaitForSeconds(5f);//waits before sending again
            }
            while(!www.text.Contains("{\"logged\":true}"));//if the session is invalid, it resends the request
            fifo.Pop();//if the message was sent succesfully, the data is removed from the queue
        }
    }
    #endregion

    #region Root Login
    /// <summary>
    /// Cycle to retrieve rootpassword from server only if there are registered teachers
    /// </summary>
    /// <returns></returns>
    IEnumerator RootPassDownloader() {
        while(true){
            if (u_reg.UsersCount != 0) {//if there are registered users
                // Iterates over a copy, since ForgetUser can change the register during the yields
                // below, and a List throws when modified mid-enumeration.
                List<User> users = new List<User>(u_reg.GetUsers);
                foreach (User u in users)
                {
                    // This local dictionary shadows the field, so the parameters of the logged-in
                    // session are left untouched.
                    Dictionary<string, string> login_pars = new Dictionary<string, string>();
                    login_pars.Add("us_name", u.username);//add username
                    login_pars.Add("us_psw", u.password);//add password
                    login_pars.Add("app_id",  NetworkConfig.AppID);//add app name
                    NetErrors error = NetErrors.NONE;
                    WWWForm form = new WWWForm();
                    foreach (var item in login_pars)
                    {
                        form.AddField(item.Key, item.Value);
                    }
                    WWW www = new WWW(rootpsw_url, form);
                    yield return StartCoroutine(WaitForRequest(www, SetError));
                    if (www.text.Contains("{\"logged\":true}"))
                    {
                        string[] entries = www.text.Split(new string[] { "\n[user]" }, StringSplitOptions.None);
                        string json = entries[1];
                        RootUserData user_data = ((RootUserData)JsonUtility.FromJson(json, typeof(RootUserData)));
                        // The root password is stored only if the reply is for this user's id.
                        if (user_data.user_id == u.id)
                        {
                            u.root_pass = user_data.root_pass;
                        }
                    }
                }
                yield return new WaitForSeconds(600f);//check every 10 minutes
            }
            else { //waits until users are added
                yield return new WaitUntil(()=> {
                    return u_reg.UsersCount != 0;
                });
            }
        }
    }
    #endregion

    #region Login

    public void ForgetUser(User user) {
        u_reg.ForgetUser(user);
        //if theres no teacher anymore, the Limited Internet flag must be disactivated
        if (!u_reg.FindTeacher() && Singleton<GlobalFlags>.Instance.LIM_Activated) {
            Singleton<GlobalFlags>.Instance.DisactivateLim();
        }
    }

    /// <summary>
    /// Login useing post 'us_name' and 'us_psw'
    /// </summary>
    /// <returns><c>true</c>, if login was successful, <c>false</c> otherwise.</returns>
    /// <param name="us">Username</param>
    public bool Login(User us, out NetErrors error, bool LIM = false)
    {
        return Login(us.username, us.password, out error, LIM);
    }

    /// <summary>
    /// Login useing post 'us_name' and 'us_psw'
    /// </summary>
    /// <returns><c>true</c>, if login was successful, <c>false</c> otherwise.</returns>
    /// <param name="username">Username</param>
    /// <param name="passwd">Passwd.</param>
    public bool Login(string username, string passwd, out NetErrors error, bool LIM = false)
    {
        // Replaces the whole dictionary, so cl_id and les_id from an earlier login are dropped
        // until GetLessons and GetExercise set them again.
        login_pars = new Dictionary<string, string>();
        login_pars.Add("us_name", username);
        login_pars.Add("us_psw", passwd);
        login_pars.Add("app_id",  NetworkConfig.AppID);
        if (Singleton<GlobalFlags>.Instance.LIM)
        {
            login_pars.Add("lim",  NetworkConfig.LIMID);
        }

        string text_ws;

        // This is a blocking post. OFFLINE returns false before any reply is parsed.
        text_ws = wwwPost(login_url, login_pars, out error).text;

        if (error == NetErrors.OFFLINE) {
            return false;
        }

        // The user JSON follows a "\n[user]" marker; no marker means the credentials were
        // rejected.
        string[] entries = text_ws.Split(new string[] { "\n[user]" }, StringSplitOptions.None);
        if (entries.Length < 2)
        {
            if (error == NetErrors.NONE)
                error = NetErrors.PASSWORD;
            return false;
        }
        current_user = ((User)JsonUtility.FromJson(entries[1], typeof(User)));
        // Keeps the typed password on the stored user, because Login(User) sends us.password
        // again.
        current_user.password = passwd;

        // A reply for a different username is treated as a wrong password.
        if (login_pars["us_name"] != current_user.username)
        {
            Debug.LogError("Wrong user!");
            error = NetErrors.PASSWORD;
            return false;
        }
        error = NetErrors.NONE;
        // The user is saved or updated before the LIM checks, so a failed activation still leaves
        // it registered.
        u_reg.CheckReplace(current_user);
        JSONHandler.WriteUsers(u_reg.GetUsers);
        if (!LIM) {
            return true;
        }
        if (!current_user.teacher) {
            return false;
        }
        Debug.Log(current_user.expire);
        // expire must be "day|month|year" with three integer parts. Non-numeric parts throw in
        // int.Parse, and an invalid date throws in the DateTime constructor.
        string[] subentries = current_user.expire.Split(new string[] { "|" }, StringSplitOptions.None);
        if (subentries.Length != 3) {
            return false;
        }
        int day = int.Parse(subentries[0]);
        int month = int.Parse(subentries[1]);
        int year = int.Parse(subentries[2]);

        Singleton<GlobalFlags>.Instance.ActivateLim(new DateTime(year, month, day));
        FileHandler.SetString("Activation Account ID", current_user.subus_id);
        Debug.Log("Activation Successful");

        // Returns false when the activated date is already past; LIM has been activated by this
        // point either way.
        return !Singleton<GlobalFlags>.Instance.isExpired();
    }

    /// <summary>
    /// Gets the classes associated with the user;
    /// </summary>
    /// <param name="error">Error.</param>
    public List<Classes> GetClasses(out NetErrors error)
    {
        string text_ws;
        text_ws = wwwPost(classes_url, login_pars, out error).text;

        // The part before the first "\n[classes]" marker is skipped; each later part is one class
        // as JSON.
        string[] entries = text_ws.Split(new string[] { "\n[classes]" }, StringSplitOptions.None);
        int i = 0;
        List<Classes> class_list = new List<Classes>();
        foreach (var entry in entries)
        {
            if (i > 0)
            {
                class_list.Add((Classes)JsonUtility.FromJson(entry, typeof(Classes)));
            }
            i++;
        }
        // No classes and no network error is reported as EMPTY.
        if (class_list.Count == 0 && error == NetErrors.NONE)
            error = NetErrors.EMPTY;

        return class_list;
    }

    public List<Lesson> GetLessons(string id, out NetErrors error)
    {

        // cl_id stays in login_pars, so later statistics and session requests send this class.
        if (login_pars.ContainsKey("cl_id"))
        {
            login_pars["cl_id"] = id;
        }
        else
        {
            login_pars.Add("cl_id", id);
        }


        string text_ws;
        text_ws = wwwPost(lessons_url, login_pars, out error).text;

        string[] entries = text_ws.Split(new string[] { "\n[less]" }, StringSplitOptions.None);
        int i = 0;
        List<Lesson> les_list = new List<Lesson>();
        foreach (var entry in entries)
        {
            if (i > 0)
            {
                les_list.Add((Lesson)JsonUtility.FromJson(entry, typeof(Lesson)));
            }
            i++;
        }

        if (les_list.Count == 0 && error == NetErrors.NONE)
            error = NetErrors.EMPTY;

        return les_list;
    }

    public void GetExercise(string id, out NetErrors error)
    {
        // The indexer adds or replaces les_id, so later requests send this lesson.
        login_pars["les_id"] = id;

        string text_ws;
        text_ws = wwwPost(exercises_url, login_pars, out error).text;

        string[] entries = text_ws.Split(new string[] { "\n[ex]" }, StringSplitOptions.None);
        if (entries.Length < 2)
        {
            if (error == NetErrors.NONE)
                error = NetErrors.EMPTY;
            return;
        }

        // Only the first block after "\n[ex]" is kept, stored raw under "Map".
        FileHandler.SetString("Map", entries[1]);
    }
    #endregion

}
