// Stand-in for the game's web server (the real server is not part of the project).
// Answers the client's form posts from data.json in the text formats NetworkManager splits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace Server
{
    public class GameServer
    {
        const string LoggedIn = "{\"logged\":true}";
        const string LoggedOut = "{\"logged\":false}";

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        // The record; each list is locked on itself while it is written.
        public List<Dictionary<string, string>> Sessions { get; } = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> Statistics { get; } = new List<Dictionary<string, string>>();
        public List<Dictionary<string, string>> Stopped { get; } = new List<Dictionary<string, string>>();
        public List<string> Requests { get; } = new List<string>();

        public string Url { get; private set; }

        HttpListener listener;
        Thread worker;
        Data data;

        // Starts serving on url (port 0 picks a free loopback port); one request at a time on a background thread.
        public static GameServer Start(string url)
        {
            Uri uri = new Uri(url.Split(';')[0]);
            int port = uri.Port;
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            GameServer server = new GameServer();
            server.Url = uri.Scheme + "://" + uri.Host + ":" + port + "/";
            string path = Path.Combine(AppContext.BaseDirectory, "data.json");
            server.data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), JsonOptions);
            server.listener = new HttpListener();
            server.listener.Prefixes.Add(server.Url);
            server.listener.Start();
            server.worker = new Thread(server.Serve) { IsBackground = true, Name = "GameServer" };
            server.worker.Start();
            return server;
        }

        public void Stop()
        {
            listener.Close();
            worker.Join(2000);
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                try
                {
                    Handle(ctx);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                    ctx.Response.Abort();
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string endpoint = Path.GetFileName(ctx.Request.Url.AbsolutePath);
            Dictionary<string, string> form;
            using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                form = ParseForm(reader.ReadToEnd());
            }
            Console.WriteLine(endpoint + " " + string.Join(" ", form.Select(p => p.Key + "=" + p.Value)));
            lock (Requests)
            {
                Requests.Add(endpoint);
            }
            byte[] body = Encoding.UTF8.GetBytes(Answer(endpoint, form));
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        string Answer(string endpoint, Dictionary<string, string> form)
        {
            UserData user = data.users.FirstOrDefault(u => u.username == form.GetValueOrDefault("us_name") && u.password == form.GetValueOrDefault("us_psw"));
            if (user == null)
            {
                return LoggedOut;
            }
            List<ClassData> classes = data.classes.Where(c => c.creator_id == user.id || c.members.Contains(user.id)).ToList();
            switch (endpoint)
            {
                case "login.php":
                    // expire is always empty: the whiteboard licence activation is refused.
                    return LoggedIn + "\n[user]" + Json(new { user.id, user.name, user.subus_id, user.username, user.name_surname, user.email, user.teacher, root_pass = RootPass(user), expire = "" });
                case "getClasses.php":
                    return LoggedIn + string.Concat(classes.Select(c => "\n[classes]" + Json(new { c.id, c.name, c.creator_id, email = data.users.FirstOrDefault(u => u.id == c.creator_id)?.email ?? "" })));
                case "getLesson.php":
                {
                    ClassData cl = classes.FirstOrDefault(c => c.id == form.GetValueOrDefault("cl_id"));
                    if (cl == null)
                    {
                        return LoggedIn;
                    }
                    return LoggedIn + string.Concat(cl.lessons.Select(l => "\n[less]" + Json(new { l.id, l.name, group_id = cl.id })));
                }
                case "getExercises.php":
                {
                    foreach (ClassData cl in classes)
                    {
                        LessonData lesson = cl.lessons.FirstOrDefault(l => l.id == form.GetValueOrDefault("les_id"));
                        if (lesson != null)
                        {
                            return LoggedIn + "\n[ex]" + string.Join("\n[0]", lesson.rooms.Select(r => Room(cl, r)));
                        }
                    }
                    return LoggedIn;
                }
                case "getRootPass.php":
                    return LoggedIn + "\n[user]" + Json(new { user_id = user.id, root_pass = RootPass(user) });
                case "startSession.php":
                    form["id"] = (Sessions.Count + 1).ToString(); // only this thread adds sessions
                    Keep(Sessions, "session", form);
                    return LoggedIn + "\n[session]" + Json(new { id = form["id"] });
                case "stopSession.php":
                    Keep(Stopped, "stopped session", form);
                    return LoggedIn;
                case "statistics.php":
                    Keep(Statistics, "statistics", form);
                    return LoggedIn;
                default:
                    return LoggedOut;
            }
        }

        // As User.CheckRootPass: hash:salt1:salt2, the hash MD5(SHA1(root password + salt1) + salt2) in lowercase hex.
        static string RootPass(UserData user)
        {
            string salt1 = Salt();
            string salt2 = Salt();
            return Hash(MD5.HashData, Hash(SHA1.HashData, user.root_password + salt1) + salt2) + ":" + salt1 + ":" + salt2;
        }

        // A room's JSON followed by its answers; answer ids are the room id plus the answer's number.
        static string Room(ClassData cl, RoomEntry r)
        {
            StringBuilder sb = new StringBuilder(Json(new { r.id, r.text, r.name, class_id = cl.id, cl.creator_id, is_public = "0", r._time, r.problem_ops }));
            for (int i = 0; i < r.answers.Count; i++)
            {
                sb.Append("\n[a]").Append(Json(new { id = r.id + (i + 1), ex_id = r.id, text = r.answers[i], correct = i == r.right }));
            }
            return sb.ToString();
        }

        static void Keep(List<Dictionary<string, string>> list, string what, Dictionary<string, string> form)
        {
            lock (list)
            {
                list.Add(form);
            }
            Console.WriteLine("  kept " + what + " #" + list.Count);
        }

        static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string part in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
            }
            return form;
        }

        static string Json(object value)
        {
            return JsonSerializer.Serialize(value, JsonOptions);
        }

        static string Hash(Func<byte[], byte[]> algorithm, string text)
        {
            return Convert.ToHexStringLower(algorithm(Encoding.UTF8.GetBytes(text)));
        }

        static string Salt()
        {
            return Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
        }

        // The data file's shape (filled by the JSON reader).
#pragma warning disable CS0649
        class Data
        {
            public List<UserData> users;
            public List<ClassData> classes;
        }

        class UserData
        {
            public string id, name, subus_id, username, password, name_surname, email, root_password;
            public bool teacher;
        }

        class ClassData
        {
            public string id, name, creator_id;
            public List<string> members;
            public List<LessonData> lessons;
        }

        class LessonData
        {
            public string id, name;
            public List<RoomEntry> rooms;
        }

        class RoomEntry
        {
            public string id, name, text, _time, problem_ops;
            public List<string> answers;
            public int right;
        }
#pragma warning restore CS0649
    }
}
