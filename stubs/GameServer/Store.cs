// Stand-in for the game's server (not available here): the in-memory state of a plain server answering the endpoints
// ServerManager calls (API clients and tokens, subscribers and sessions, points per user, news, dynamic tables).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>The "code" numbers in answers; the game casts them to its RequestResult.</summary>
    public static class Codes
    {
        public const int Success = 200, BadRequest = 400, Unauthorized = 401, ParameterNotFound = 404, BadParameters = 422, ServerError = 500;
    }

    public sealed class User
    {
        public string id, username, salt, passwordHash, nickName, firstName, lastName, eMail;
        public int order;
        public readonly List<KeyValuePair<string, string>> data = new List<KeyValuePair<string, string>>();
        public List<string> tags = new List<string>();
        public readonly Dictionary<string, long> points = new Dictionary<string, long>();
    }

    public sealed class Store
    {
        public const int TokenLifetimeSeconds = 3600;

        public readonly object sync = new object();
        readonly List<JObject> clients = new List<JObject>();
        readonly Dictionary<string, string> pointKeys = new Dictionary<string, string>();   // point id -> action data key
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, User> sessions = new Dictionary<string, User>();
        readonly Dictionary<string, KeyValuePair<string, DateTime>> tokens = new Dictionary<string, KeyValuePair<string, DateTime>>(); // token -> client id, expiry
        readonly Dictionary<string, List<JObject>> tables = new Dictionary<string, List<JObject>>();
        readonly List<JObject> news = new List<JObject>();
        long idCounter;

        public static Store Load(string path)
        {
            var root = JObject.Parse(File.ReadAllText(path));
            var store = new Store();
            foreach (JObject client in Array(root["clients"])) store.clients.Add(client);
            if (root["points"] is JObject points)
                foreach (var point in points.Properties()) store.pointKeys[point.Name] = (string)point.Value;
            foreach (JObject item in Array(root["news"])) store.news.Add(item);
            if (root["tables"] is JObject tables)
                foreach (var table in tables.Properties())
                    foreach (JObject row in Array(table.Value)) store.AddRow(table.Name, (JObject)row.DeepClone());
            foreach (JObject seed in Array(root["users"]))
            {
                User user = store.NewUser((string)seed["username"], (string)seed["password"]);
                user.nickName = (string)seed["nickName"];
                user.firstName = (string)seed["firstName"];
                user.lastName = (string)seed["lastName"];
                user.eMail = (string)seed["eMail"];
                foreach (var tag in Array(seed["tags"])) user.tags.Add((string)tag);
                foreach (JObject item in Array(seed["data"])) user.data.Add(new KeyValuePair<string, string>((string)item["key"], (string)item["value"]));
                if (seed["points"] is JObject seeded)
                    foreach (var point in seeded.Properties()) user.points[point.Name] = (long)point.Value;
            }
            return store;
        }

        // ---- OAuth ----

        /// <summary>The password grant of OAuth 2.0 for an API client from data.json; answers (HTTP status, body).</summary>
        public KeyValuePair<int, JObject> IssueToken(string basicAuthorization, JObject form)
        {
            string clientId = null, secret = null;
            try
            {
                string pair = Encoding.UTF8.GetString(Convert.FromBase64String(basicAuthorization ?? ""));
                int colon = pair.IndexOf(':');
                if (colon > 0) { clientId = pair.Substring(0, colon); secret = pair.Substring(colon + 1); }
            }
            catch (FormatException) { }
            JObject client = clients.FirstOrDefault(c => (string)c["clientId"] == clientId && (string)c["clientSecret"] == secret);
            if (client == null) return OAuthError(401, "invalid_client", "Unknown client or wrong client secret");
            if (Str(form, "grant_type") != "password") return OAuthError(400, "unsupported_grant_type", "Only the password grant is supported");
            if (Str(form, "username") != (string)client["username"] || Str(form, "password") != (string)client["password"])
                return OAuthError(400, "invalid_grant", "Bad credentials");
            string token = NewSecret();
            tokens[token] = new KeyValuePair<string, DateTime>(clientId, DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds));
            // The refresh_token here is a new random string that the store never keeps. RFC 6749
            // lets a client trade a refresh token for a new access token with grant_type
            // refresh_token, but this store answers that grant with unsupported_grant_type, so a
            // client can only get a new token by sending the password grant again.
            return new KeyValuePair<int, JObject>(200, new JObject
            {
                ["access_token"] = token,
                ["token_type"] = "bearer",
                ["refresh_token"] = NewSecret(),
                ["expires_in"] = TokenLifetimeSeconds,
                ["scope"] = "read write",
            });
        }

        /// <summary>A bearer token this server issued, not expired, used by the same app id when one is sent.</summary>
        public bool TokenValid(string token, string appId)
        {
            if (token == null || !tokens.TryGetValue(token, out var entry)) return false;
            if (DateTime.UtcNow >= entry.Value) { tokens.Remove(token); return false; }
            return string.IsNullOrEmpty(appId) || appId == entry.Key;
        }

        // ---- subscribers ----

        public JObject Register(JObject b)
        {
            string username = Str(b, "username"), password = Str(b, "password");
            if (username == null || password == null) return Missing(username == null ? "username" : "password", "registerInfo");
            if (username.Trim().Length == 0 || password.Length == 0) return With(Result(Codes.BadParameters, "Username and password must not be empty"), "registerInfo", new JObject());
            if (FindUser(username) != null) return With(Result(Codes.BadParameters, "Username is already taken"), "registerInfo", new JObject());
            User user = NewUser(username.Trim(), password);
            return With(Result(Codes.Success, "Registered"), "registerInfo", new JObject { ["subscriberId"] = user.id, ["sessionId"] = NewSession(user) });
        }

        public JObject Login(JObject b)
        {
            string username = Str(b, "username"), password = Str(b, "password");
            if (username == null || password == null) return Missing(username == null ? "username" : "password", "loginInfo");
            User user = FindUser(username);
            if (user == null) return With(Result(Codes.Unauthorized, "User not found"), "loginInfo", new JObject());
            if (Hash(user.salt, password) != user.passwordHash) return With(Result(Codes.Unauthorized, "Wrong password"), "loginInfo", new JObject());
            return With(Result(Codes.Success, "Logged in"), "loginInfo",
                new JObject { ["subscriberId"] = user.id, ["sessionId"] = NewSession(user), ["shouldChangePassword"] = false });
        }

        public JObject GetProfile(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return With(NoSession(), "profileInfo", new JObject());
            var data = new JArray(user.data.Select(d => new JObject { ["key"] = d.Key, ["value"] = d.Value }));
            return With(Result(Codes.Success, "Profile"), "profileInfo", new JObject
            {
                ["nickName"] = user.nickName, ["firstName"] = user.firstName, ["lastName"] = user.lastName,
                ["username"] = user.username, ["eMail"] = user.eMail, ["data"] = data,
            });
        }

        /// <summary>Sets the profile fields sent; data[i].key/value pairs replace the value of an existing key or are added.</summary>
        public JObject SaveProfile(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return NoSession();
            if (Str(b, "nickName") != null) user.nickName = Str(b, "nickName");
            if (Str(b, "firstName") != null) user.firstName = Str(b, "firstName");
            if (Str(b, "lastName") != null) user.lastName = Str(b, "lastName");
            if (Str(b, "eMail") != null) user.eMail = Str(b, "eMail");
            for (int i = 0; Str(b, "data[" + i + "].key") != null; i++)
            {
                string key = Str(b, "data[" + i + "].key"), value = Str(b, "data[" + i + "].value") ?? "";
                int at = user.data.FindIndex(d => d.Key == key);
                if (at >= 0) user.data[at] = new KeyValuePair<string, string>(key, value);
                else user.data.Add(new KeyValuePair<string, string>(key, value));
            }
            return Result(Codes.Success, "Profile saved");
        }

        public JObject ChangeUsername(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return NoSession();
            string username = Str(b, "username");
            if (username == null) return Missing("username", null);
            if (username.Trim().Length == 0) return Result(Codes.BadParameters, "Username must not be empty");
            User owner = FindUser(username);
            if (owner != null && owner != user) return Result(Codes.BadParameters, "Username is already taken");
            user.username = username.Trim();
            return Result(Codes.Success, "Username changed");
        }

        // ---- game: points, tags, leaderboards ----

        public JObject Status(JObject b)
        {
            User user = SessionUser(b);
            return user == null ? NoSession() : With(Result(Codes.Success, "User status"), "data", PointsOf(user));
        }

        /// <summary>tags[i] fields (or a JSON array "tags") replace the user's tags; leaderboards filter on them.</summary>
        public JObject Tags(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return NoSession();
            var tags = b["tags"] is JArray array ? array.Select(t => (string)t).ToList() : new List<string>();
            for (int i = 0; Str(b, "tags[" + i + "]") != null; i++) tags.Add(Str(b, "tags[" + i + "]"));
            if (tags.Count == 0) return Missing("tags", null);
            user.tags = tags;
            return Result(Codes.Success, "Tags saved");
        }

        /// <summary>actionData is a JSON object of numbers: a "Set..." action sets each key, an "Add..." action adds to it.</summary>
        public JObject Raise(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return NoSession();
            string action = Str(b, "actionKey"), actionData = Str(b, "actionData");
            if (action == null || actionData == null) return Missing(action == null ? "actionKey" : "actionData", null);
            bool add = action.StartsWith("Add", StringComparison.Ordinal);
            if (!add && !action.StartsWith("Set", StringComparison.Ordinal)) return Result(Codes.BadParameters, "Unknown action: " + action);
            JObject values;
            try { values = b["actionData"] as JObject ?? JObject.Parse(actionData); }
            catch (Exception) { return Result(Codes.BadParameters, "actionData is not a JSON object"); }
            var changes = new Dictionary<string, long>();
            foreach (var value in values.Properties())
            {
                if (value.Value.Type != JTokenType.Integer && value.Value.Type != JTokenType.Float)
                    return Result(Codes.BadParameters, "actionData." + value.Name + " is not a number");
                changes[value.Name] = (long)value.Value;
            }
            foreach (var change in changes)
                user.points[change.Key] = add && user.points.TryGetValue(change.Key, out long old) ? old + change.Value : change.Value;
            return With(Result(Codes.Success, action + " done"), "data", PointsOf(user));
        }

        /// <summary>The part of the ranking around the caller: up to 10 rows with the caller's row in them.</summary>
        public JObject LeaderboardGet(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return NoSession();
            if (string.IsNullOrEmpty(Str(b, "pointId"))) return Missing("pointId", null);
            List<User> ranking = Ranking(Str(b, "pointId"), Str(b, "tag"), out string key);
            int mine = ranking.IndexOf(user);
            if (mine < 0) return With(Result(Codes.Success, "No score yet"), "data", new JArray());
            int start = Math.Max(0, Math.Min(mine - 4, ranking.Count - 10));
            return With(Result(Codes.Success, "Leaderboard"), "data", Rows(ranking, start, 10, key, user));
        }

        public JObject Top10(JObject b)
        {
            User user = SessionUser(b);
            if (user == null) return NoSession();
            if (string.IsNullOrEmpty(Str(b, "pointId"))) return Missing("pointId", null);
            List<User> ranking = Ranking(Str(b, "pointId"), Str(b, "tag"), out string key);
            return With(Result(Codes.Success, "Top 10"), "data", Rows(ranking, 0, 10, key, user));
        }

        // ---- content and dynamic tables ----

        /// <summary>The news from data.json, newest first, with the parts the game reads always present.</summary>
        public JObject ContentList(JObject b)
        {
            var items = new JArray();
            foreach (JObject stored in news.OrderByDescending(n => (long?)n["insertTime"] ?? 0))
            {
                var item = (JObject)stored.DeepClone();
                foreach (string row in new[] { "headline", "banner", "summery" })
                    if (!(item[row] is JObject)) item[row] = new JObject { ["contentRow"] = row, ["field1"] = "" };
                if (!(item["content"] is JArray)) item["content"] = new JArray();
                if (!(item["tags"] is JArray)) item["tags"] = new JArray();
                if (item["insertTimeText"] == null && item["insertTime"] != null)
                    item["insertTimeText"] = DateTimeOffset.FromUnixTimeMilliseconds((long)item["insertTime"]).UtcDateTime.ToString("yyyy/MM/dd HH:mm");
                items.Add(item);
            }
            return With(Result(Codes.Success, "Content list"), "data", items);
        }

        /// <summary>Rows whose fields equal every field of "find" (all rows without one).</summary>
        public JObject Find(string table, JObject b)
        {
            if (b["find"] != null && !(b["find"] is JObject)) return Result(Codes.BadParameters, "find must be an object");
            var found = new JArray(Rows(table).Where(r => Matches(r, b["find"] as JObject)).Select(r => r.DeepClone()));
            return With(Result(Codes.Success, found.Count + " found"), "findData", found);
        }

        public JObject Insert(string table, JObject b)
        {
            if (!(b["data"] is JObject data)) return Missing("data", null);
            JObject row = AddRow(table, (JObject)data.DeepClone());
            return With(Result(Codes.Success, "Inserted"), "data", row.DeepClone());
        }

        /// <summary>Sets the fields of "data" on the first row matching "find".</summary>
        public JObject UpdateOne(string table, JObject b)
        {
            if (!(b["find"] is JObject find)) return Missing("find", null);
            if (!(b["data"] is JObject data)) return Missing("data", null);
            JObject row = Rows(table).FirstOrDefault(r => Matches(r, find));
            if (row == null) return Result(Codes.ParameterNotFound, "No row matches find");
            foreach (var field in data.Properties())
                if (field.Name != "_id") row[field.Name] = field.Value.DeepClone();
            return With(Result(Codes.Success, "Updated"), "data", row.DeepClone());
        }

        // ---- helpers ----

        User NewUser(string username, string password)
        {
            var user = new User { id = NewId(), username = username, salt = NewSecret(), order = users.Count };
            user.passwordHash = Hash(user.salt, password);
            users.Add(user);
            return user;
        }

        User FindUser(string username)
        {
            return users.FirstOrDefault(u => string.Equals(u.username, username.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        string NewSession(User user)
        {
            string session = NewSecret();
            sessions[session] = user;
            return session;
        }

        User SessionUser(JObject b)
        {
            string session = Str(b, "sessionId");
            return session != null && sessions.TryGetValue(session, out User user) ? user : null;
        }

        JArray PointsOf(User user)
        {
            return new JArray(user.points.Select(p => new JObject
            {
                ["name"] = pointKeys.FirstOrDefault(k => k.Value == p.Key).Key ?? p.Key,
                ["title"] = p.Key,
                ["value"] = p.Value.ToString(),
            }));
        }

        /// <summary>Users with a value for the point (a point id from data.json, else the key itself), best first.</summary>
        List<User> Ranking(string pointId, string tag, out string key)
        {
            string k = pointKeys.TryGetValue(pointId, out string mapped) ? mapped : pointId;
            key = k;
            return users.Where(u => u.points.ContainsKey(k) && (string.IsNullOrEmpty(tag) || u.tags.Contains(tag)))
                        .OrderByDescending(u => u.points[k]).ThenBy(u => u.order).ToList();
        }

        static JArray Rows(List<User> ranking, int start, int count, string key, User me)
        {
            var rows = new JArray();
            for (int i = start; i < ranking.Count && i < start + count; i++)
                rows.Add(new JObject
                {
                    ["userId"] = ranking[i].id, ["userName"] = ranking[i].username,
                    ["profileFirstName"] = ranking[i].firstName, ["profileLastName"] = ranking[i].lastName,
                    ["isMe"] = ranking[i] == me, ["rank"] = i + 1,
                    ["score"] = Math.Clamp(ranking[i].points[key], int.MinValue, int.MaxValue),
                });
            return rows;
        }

        List<JObject> Rows(string table)
        {
            if (!tables.TryGetValue(table, out var rows)) tables[table] = rows = new List<JObject>();
            return rows;
        }

        JObject AddRow(string table, JObject row)
        {
            if (row["_id"] == null) row.AddFirst(new JProperty("_id", NewId()));
            Rows(table).Add(row);
            return row;
        }

        static bool Matches(JObject row, JObject find)
        {
            return find == null || find.Properties().All(f => row[f.Name] != null && JToken.DeepEquals(row[f.Name], f.Value));
        }

        static IEnumerable<JToken> Array(JToken token) { return token as JArray ?? new JArray(); }

        /// <summary>A field as text; null when absent or JSON null.</summary>
        public static string Str(JObject b, string name)
        {
            JToken value = b[name];
            if (value == null || value.Type == JTokenType.Null) return null;
            return value.Type == JTokenType.String ? (string)value : value.ToString(Newtonsoft.Json.Formatting.None);
        }

        public static JObject Result(int code, string msg)
        {
            return new JObject { ["status"] = code == Codes.Success ? 1 : 0, ["code"] = code, ["msg"] = msg };
        }

        static JObject With(JObject result, string name, JToken value) { result[name] = value; return result; }

        static JObject Missing(string parameter, string emptyObject)
        {
            JObject result = Result(Codes.ParameterNotFound, "Parameter not found: " + parameter);
            return emptyObject == null ? result : With(result, emptyObject, new JObject());
        }

        static JObject NoSession() { return Result(Codes.Unauthorized, "Session not found; log in again"); }

        static KeyValuePair<int, JObject> OAuthError(int status, string error, string description)
        {
            return new KeyValuePair<int, JObject>(status, new JObject { ["error"] = error, ["error_description"] = description });
        }

        static string Hash(string salt, string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));
        }

        static string NewSecret() { return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(); }

        /// <summary>A MongoDB-style id: seconds since 1970 and a counter, 24 hex digits.</summary>
        string NewId()
        {
            // A MongoDB ObjectId also starts with 8 hex digits of seconds, but its last 16 hex
            // digits are a random value plus a 3-byte counter. Here they are only this store's
            // 64-bit counter. For example, the first id made after Load ends in 0000000000000001,
            // and ids made in the same second differ only in that counter.
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString("x8") + (++idCounter).ToString("x16");
        }
    }
}
