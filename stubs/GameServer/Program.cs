// Stand-in for the game's server (not available here): a plain in-memory server answering the endpoints ServerManager
// calls, on 127.0.0.1 with HttpListener. Settings: GAME_SERVER_PORT (default 5055; 0 picks a free port), GAME_SERVER_DATA
// (default data.json beside the program). Any GET outside /api/ and /oauth/ answers 200 (the game's connectivity probes).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        public static int Main()
        {
            string dataPath = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(AppContext.BaseDirectory, "data.json");
            string portSetting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = 5055;
            if (!string.IsNullOrEmpty(portSetting) && (!int.TryParse(portSetting, out port) || port < 0 || port > 65535))
            {
                Console.Error.WriteLine("GAME_SERVER_PORT must be a port number (0 picks a free one): " + portSetting);
                return 2;
            }
            Store store;
            try { store = Store.Load(dataPath); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
            {
                Console.Error.WriteLine("Cannot read the server data " + dataPath + ": " + e.Message);
                return 2;
            }
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            try { listener.Start(); }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("Cannot listen on 127.0.0.1:" + port + ": " + e.Message);
                return 2;
            }
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
            Console.Out.Flush();
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(store, context));
            }
            return 0;
        }

        static void Handle(Store store, HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                string path = request.RawUrl ?? "/";
                int query = path.IndexOf('?');
                if (query >= 0) path = path.Substring(0, query);
                while (path.Contains("//")) path = path.Replace("//", "/");
                path = path.TrimEnd('/').ToLowerInvariant();
                bool isApi = path.StartsWith("/api/") || path.StartsWith("/oauth/");
                if (!isApi)
                {
                    if (request.HttpMethod == "GET" || request.HttpMethod == "HEAD") Send(context, 200, "text/plain", "OK");
                    else Send(context, 404, "text/plain", "Not Found");
                    return;
                }
                if (request.HttpMethod != "POST")
                {
                    SendJson(context, 405, Store.Result(405, "Use POST"));
                    return;
                }
                JObject body = ReadBody(request);
                if (body == null)
                {
                    SendJson(context, 400, Store.Result(Codes.BadRequest, "Body is not a JSON object or a form"));
                    return;
                }
                lock (store.sync)
                {
                    if (path == "/oauth/token")
                    {
                        string authorization = request.Headers["Authorization"] ?? "";
                        var answer = store.IssueToken(authorization.StartsWith("Basic ") ? authorization.Substring(6).Trim() : null, body);
                        SendJson(context, answer.Key, answer.Value);
                        return;
                    }
                    string bearer = request.Headers["Authorization"] ?? "";
                    if (!bearer.StartsWith("Bearer ") || !store.TokenValid(bearer.Substring(7).Trim(), request.Headers["appid"]))
                    {
                        JObject denied = Store.Result(Codes.Unauthorized, "Unauthorized: missing, unknown or expired access token");
                        denied["error"] = "invalid_token";
                        SendJson(context, 401, denied);
                        return;
                    }
                    JObject reply = Route(store, path, body);
                    if (reply == null) SendJson(context, 404, Store.Result(404, "No such endpoint: " + path));
                    else SendJson(context, 200, reply);
                }
            }
            catch (Exception e)
            {
                try { SendJson(context, 500, Store.Result(Codes.ServerError, "Server error: " + e.Message)); }
                catch (Exception) { }
            }
        }

        /// <summary>/api/v1/... and /api/v2/... name the same endpoints.</summary>
        static JObject Route(Store store, string path, JObject b)
        {
            string[] parts = path.Split('/');   // "", "api", "v1", ...
            if (parts.Length < 4 || parts[1] != "api") return null;
            string endpoint = string.Join("/", parts, 3, parts.Length - 3);
            switch (endpoint)
            {
                case "subscriber/register": return store.Register(b);
                case "subscriber/loginbyusername": return store.Login(b);
                case "subscriber/getprofileinfo": return store.GetProfile(b);
                case "subscriber/saveprofileinfo": return store.SaveProfile(b);
                case "subscriber/changeusername": return store.ChangeUsername(b);
                case "game/users/status": return store.Status(b);
                case "game/users/tags": return store.Tags(b);
                case "game/actions/raise": return store.Raise(b);
                case "game/leaderboard/get": return store.LeaderboardGet(b);
                case "game/leaderboard/top10": return store.Top10(b);
                case "content/list": return store.ContentList(b);
            }
            // dynamictable/endpoints/<table>/<find|insert|updateone>
            if (parts.Length == 7 && parts[3] == "dynamictable" && parts[4] == "endpoints")
            {
                switch (parts[6])
                {
                    case "find": return store.Find(parts[5], b);
                    case "insert": return store.Insert(parts[5], b);
                    case "updateone": return store.UpdateOne(parts[5], b);
                }
            }
            return null;
        }

        /// <summary>A JSON object body, or form fields (application/x-www-form-urlencoded) as string properties; null if neither.</summary>
        static JObject ReadBody(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            string trimmed = text.Trim();
            if (trimmed.StartsWith("{") || (request.ContentType ?? "").Contains("json"))
            {
                try { return JToken.Parse(trimmed.Length == 0 ? "{}" : trimmed) as JObject; }
                catch (JsonException) { return null; }
            }
            var form = new JObject();
            foreach (string pair in trimmed.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[name] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        static void SendJson(HttpListenerContext context, int status, JObject body)
        {
            Send(context, status, "application/json; charset=utf-8", body.ToString(Formatting.None));
        }

        static void Send(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
