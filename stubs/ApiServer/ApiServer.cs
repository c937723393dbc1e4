// Stand-in for the game's server, which can't be had here. Accounts and scores are kept in
// memory only, and the server answers the game's RestClient on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace ApiServer
{
    /// <summary>
    /// In-memory HTTP server that answers the RestClient routes with the
    /// {"status","message","data"} envelope. Nothing persists across restarts.
    /// </summary>
    public class Server : IDisposable
    {
        private class Account
        {
            public int Id;
            public string Username, Email, Uid, Password, Created, Modified;
            public JsonArray AppData = new JsonArray();
            public JsonArray Scores = new JsonArray();
        }

        private readonly int port;
        private readonly object sync = new object();
        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private HttpListener listener;

        public Server(int port)
        {
            this.port = port;
        }

        /// <summary>
        /// Starts listening on http://127.0.0.1:{port}/ and serves requests in the background.
        /// </summary>
        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Thread loop = new Thread(Serve) { IsBackground = true };
            loop.Start();
        }

        /// <summary>
        /// Stops listening and frees the port. Safe to call more than once.
        /// </summary>
        public void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        /// <summary>
        /// Accepts requests until the listener is closed, answering each on the thread pool.
        /// </summary>
        private void Serve()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Answer(context));
            }
        }

        /// <summary>
        /// Runs one request through Route and writes the JSON envelope with its status code.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            int code;
            JsonObject reply;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = "/" + context.Request.Url.AbsolutePath.Trim('/');
                string token = context.Request.Headers["X-quaneTec-User-Token"];
                lock (sync)
                {
                    reply = Route(context.Request.HttpMethod + " " + path, token, body, out code);
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                reply = Fail("Invalid JSON body.", 400, out code);
            }
            catch (Exception e)
            {
                reply = Fail("Server error: " + e.Message, 500, out code);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to do.
            }
        }

        /// <summary>
        /// Handles one request; must be called under the lock.
        /// </summary>
        private JsonObject Route(string route, string token, string body, out int code)
        {
            switch (route)
            {
                case "POST /user":
                    return Register(Parse(body), out code);
                case "POST /user/login":
                    return Login(Parse(body), out code);
                case "PUT /user/reset-password":
                    if (!accounts.Any(a => a.Email == Text(Parse(body), "email")))
                    {
                        return Fail("Unknown email.", 404, out code);
                    }
                    return Ok("Password reset instructions sent.", new JsonObject(), out code);
                case "GET /score/list":
                    return RankList(out code);
            }
            string[] userRoutes = { "POST /user/logout", "GET /user", "POST /user/score", "PUT /user/score", "PUT /user/app/data" };
            if (!userRoutes.Contains(route))
            {
                return Fail("Not found.", 404, out code);
            }
            if (token == null || !tokens.ContainsKey(token))
            {
                return Fail("Invalid token.", 403, out code);
            }
            Account user = tokens[token];
            switch (route)
            {
                case "POST /user/logout":
                    tokens.Remove(token);
                    return Ok("User logged out.", new JsonObject(), out code);
                case "GET /user":
                    return Ok("User profile.", UserJson(user), out code);
                case "POST /user/score":
                    AddScore(user, CleanScore(Parse(body)));
                    return Ok("Score added.", new JsonObject(), out code);
                case "PUT /user/score":
                    List<JsonObject> scores = List(Parse(body), "scores").Select(CleanScore).ToList();
                    user.Scores.Clear();
                    scores.ForEach(score => AddScore(user, score));
                    return Ok("Scores synced.", new JsonObject(), out code);
                default:
                    return Ok("Player data set.", SetData(user, Parse(body)), out code);
            }
        }

        private JsonObject Register(JsonObject request, out int code)
        {
            string username = Text(request, "username");
            string email = Text(request, "email");
            if (accounts.Any(a => a.Username == username || a.Email == email) || !email.Contains('@'))
            {
                return Fail("Username or email is already taken or email is invalid.", 409, out code);
            }
            List<JsonObject> scores = List(request, "scores").Select(CleanScore).ToList();
            List<JsonObject> appData = List(request, "app_data");
            string now = DateTime.UtcNow.ToString("o");
            Account user = new Account
            {
                Id = accounts.Count + 1, Username = username, Email = email, Uid = Text(request, "uid"),
                Password = Text(request, "password"), Created = now, Modified = now
            };
            accounts.Add(user);
            appData.ForEach(entry => SetData(user, entry));
            scores.ForEach(score => AddScore(user, score));
            user.Modified = now;
            return NewToken(user, "User registered.", out code);
        }

        /// <summary>
        /// Checks the password, merges the sent scores and player data, and hands out a new token.
        /// current_level keeps the higher of the stored and the sent level.
        /// </summary>
        private JsonObject Login(JsonObject request, out int code)
        {
            Account user = accounts.FirstOrDefault(a => a.Username == Text(request, "login"));
            if (user == null || user.Password != Text(request, "password"))
            {
                return Fail("Username/password invalid.", 401, out code);
            }
            List<JsonObject> scores = List(request, "scores").Select(CleanScore).ToList();
            scores.ForEach(score => AddScore(user, score));
            foreach (JsonObject entry in List(request, "app_data"))
            {
                if (Text(entry, "name") == "current_level")
                {
                    JsonNode stored = user.AppData.FirstOrDefault(d => Text(d.AsObject(), "name") == "current_level");
                    int kept = stored == null ? 0 : Level(Text(stored.AsObject(), "value"));
                    entry["value"] = Math.Max(Level(Text(entry, "value")), kept).ToString();
                }
                SetData(user, entry);
            }
            return NewToken(user, "User logged in.", out code);
        }

        private JsonObject RankList(out int code)
        {
            JsonArray rows = new JsonArray();
            foreach (Account a in accounts.Where(a => a.Scores.Count > 0).OrderByDescending(Points))
            {
                rows.Add(new JsonObject { ["uid"] = a.Uid, ["username"] = a.Username, ["points"] = Points(a) });
            }
            return Ok("Rank list.", new JsonObject { ["scores"] = rows }, out code);
        }

        private static int Points(Account a)
        {
            return a.Scores.Sum(s => (int)s["score"]);
        }

        private static JsonObject Parse(string body)
        {
            JsonObject parsed = JsonNode.Parse(body) as JsonObject;
            if (parsed == null)
            {
                throw new FormatException("Body is not a JSON object.");
            }
            return parsed;
        }

        private static string Text(JsonObject obj, string key)
        {
            JsonNode node = obj[key];
            return node == null ? "" : node.ToString();
        }

        private static List<JsonObject> List(JsonObject obj, string key)
        {
            JsonArray array = obj[key] as JsonArray;
            return array == null ? new List<JsonObject>() : array.Where(n => n != null).Select(n => n.AsObject()).ToList();
        }

        private static int Level(string value)
        {
            int level;
            return int.TryParse(value, out level) ? level : 0;
        }

        /// <summary>
        /// Copies a sent Score, with 0 or "" for missing fields. Wrong types throw (answered 400).
        /// </summary>
        private static JsonObject CleanScore(JsonObject score)
        {
            return new JsonObject
            {
                ["level"] = score["level"] == null ? 0 : (int)score["level"],
                ["time"] = score["time"] == null ? 0f : (float)score["time"],
                ["score"] = score["score"] == null ? 0 : (int)score["score"],
                ["game_data"] = Text(score, "game_data")
            };
        }

        /// <summary>
        /// Replaces or adds the account's score of the same level, one for its game and one for its
        /// watched scene, as the game keeps them.
        /// </summary>
        private static void AddScore(Account user, JsonObject score)
        {
            JsonNode old = user.Scores.FirstOrDefault(s => (int)s["level"] == (int)score["level"] && Watched(s) == Watched(score));
            user.Scores.Remove(old);
            user.Scores.Add(score);
        }

        private static bool Watched(JsonNode score)
        {
            return score["game_data"].ToString().StartsWith("WATCHED-");
        }

        /// <summary>
        /// Replaces or adds the account's player data entry with the entry's name.
        /// </summary>
        private static JsonObject SetData(Account user, JsonObject entry)
        {
            JsonObject clean = new JsonObject { ["name"] = Text(entry, "name"), ["value"] = Text(entry, "value") };
            JsonNode old = user.AppData.FirstOrDefault(d => Text(d.AsObject(), "name") == Text(clean, "name"));
            user.AppData.Remove(old);
            user.AppData.Add(clean);
            user.Modified = DateTime.UtcNow.ToString("o");
            return clean.DeepClone().AsObject();
        }

        private JsonObject NewToken(Account user, string message, out int code)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return Ok(message, new JsonObject { ["token"] = token, ["user"] = UserJson(user) }, out code);
        }

        private static JsonObject UserJson(Account a)
        {
            return new JsonObject
            {
                ["id"] = a.Id, ["username"] = a.Username, ["email"] = a.Email, ["uid"] = a.Uid,
                ["first_name"] = null, ["last_name"] = null, ["date_created"] = a.Created,
                ["date_modified"] = a.Modified, ["app_data"] = a.AppData.DeepClone(), ["scores"] = a.Scores.DeepClone()
            };
        }

        private static JsonObject Ok(string message, JsonNode data, out int code)
        {
            code = 200;
            return new JsonObject { ["status"] = "OK", ["message"] = message, ["data"] = data };
        }

        private static JsonObject Fail(string message, int status, out int code)
        {
            code = status;
            return new JsonObject { ["status"] = "ERROR", ["message"] = message };
        }
    }

    /// <summary>
    /// Runs the server on the port given as the first argument until the process is killed.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            Server server = new Server(port);
            server.Start();
            Console.WriteLine($"ApiServer listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
