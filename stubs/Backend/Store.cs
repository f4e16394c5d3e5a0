// Stands in for the practice app's backend store, which can't be had here.
// Holds every table in memory as JSON documents with the clients' wire keys ([JsonProperty] names of the
// 001 models) and writes them to <data>/store.json after each change; uploaded files go to <data>/files/.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Backend
{
    public class Store
    {
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly JsonSerializerOptions Indented = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

        // Key of the int id in each table; nested id sequences are listed in NextId.
        static readonly Dictionary<string, string> IdKeys = new()
        {
            ["appointments"] = "i", ["patients"] = "i", ["relations"] = "id", ["notes"] = "i", ["notifications"] = "i",
            ["documents"] = "a", ["prescribers"] = "a", ["prescriptions"] = "a", ["motives"] = "a", ["assets"] = "a",
            ["agendaConfigs"] = "a", ["offices"] = "a", ["bridgeFiles"] = "a",
        };

        public JsonObject Db { get; private set; }
        public string DataDir { get; }
        public string FilesDir => Path.Combine(DataDir, "files");
        string StorePath => Path.Combine(DataDir, "store.json");

        public Store(string dataDir, string seedPath)
        {
            DataDir = dataDir;
            Directory.CreateDirectory(FilesDir);
            if (File.Exists(StorePath))
            {
                Db = JsonNode.Parse(File.ReadAllText(StorePath)).AsObject();
                return;
            }
            Db = seedPath is null ? new JsonObject() : JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            ResolveRelativeDates(Db);
            foreach (var user in T("users").OfType<JsonObject>())
            {
                if (user.S("password") is string pwd)
                {
                    SetPassword(user, pwd);
                    user.Remove("password");
                }
            }
            // Seeded rows get a modification date (the clients sync on it) and the arrays the clients read.
            foreach (var table in IdKeys.Keys)
                foreach (var row in T(table).OfType<JsonObject>())
                    if (row["lmd"] is null) row["lmd"] = F(Now);
            foreach (var (_, p) in O("parameters"))
                if (p is JsonObject o && o["lmd"] is null) o["lmd"] = F(Now);
            foreach (var a in T("appointments").OfType<JsonObject>())
                Normalize(a);
            foreach (var p in T("patients").OfType<JsonObject>())
                p["pn"] ??= new JsonArray();
            foreach (var r in T("relations").OfType<JsonObject>())
                r["qf"] ??= new JsonArray();
            Save();
        }

        /// <summary>Seed values written "@+1 09:30" or "@-2" become dates relative to today ("@0" = today 00:00).</summary>
        static void ResolveRelativeDates(JsonNode node)
        {
            var rx = new Regex(@"^@([+-]?\d+)(?: (\d{1,2}):(\d{2}))?$");
            if (node is JsonObject o)
            {
                foreach (var key in o.Select(x => x.Key).ToList())
                {
                    if (o[key] is JsonValue v && v.TryGetValue<string>(out var s) && rx.Match(s) is { Success: true } m)
                    {
                        var d = DateTime.Today.AddDays(int.Parse(m.Groups[1].Value, Inv));
                        if (m.Groups[2].Success)
                            d = d.AddHours(int.Parse(m.Groups[2].Value, Inv)).AddMinutes(int.Parse(m.Groups[3].Value, Inv));
                        o[key] = F(d);
                    }
                    else ResolveRelativeDates(o[key]);
                }
            }
            else if (node is JsonArray a)
                foreach (var item in a) ResolveRelativeDates(item);
        }

        public JsonArray T(string name) => (Db[name] ??= new JsonArray()).AsArray();

        public JsonObject O(string name) => (Db[name] ??= new JsonObject()).AsObject();

        public IEnumerable<JsonObject> Rows(string table) => T(table).OfType<JsonObject>();

        public JsonObject Find(string table, int id) => id == 0 ? null : Rows(table).FirstOrDefault(x => x.I(IdKeys[table]) == id);

        /// <summary>Next int id of a table, or of the nested lists: "phones" (patients[].pn), "filters" (relations[].qf), "assetLinks" (appointments[].ra).</summary>
        public int NextId(string seq)
        {
            var seqs = O("_seq");
            if (seqs[seq] is null)
            {
                IEnumerable<int> ids = seq switch
                {
                    "phones" => Rows("patients").SelectMany(p => (p["pn"] as JsonArray ?? new JsonArray()).Select(x => x.I("i"))),
                    "filters" => Rows("relations").SelectMany(r => (r["qf"] as JsonArray ?? new JsonArray()).Select(x => x.I("i"))),
                    "assetLinks" => Rows("appointments").SelectMany(r => (r["ra"] as JsonArray ?? new JsonArray()).Select(x => x.I("a"))),
                    _ => Rows(seq).Select(x => x.I(IdKeys[seq])),
                };
                seqs[seq] = ids.DefaultIfEmpty(0).Max();
            }
            var next = seqs.I(seq) + 1;
            seqs[seq] = next;
            return next;
        }

        public void Save()
        {
            var tmp = StorePath + ".tmp";
            File.WriteAllText(tmp, Db.ToJsonString(Indented));
            File.Move(tmp, StorePath, true);
        }

        // ---------- users and tokens ----------

        public static void SetPassword(JsonObject user, string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            user["salt"] = Convert.ToBase64String(salt);
            user["hash"] = Convert.ToBase64String(Hash(password, salt));
        }

        static byte[] Hash(string password, byte[] salt) => Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 10000, HashAlgorithmName.SHA256, 32);

        public JsonObject CheckPassword(string login, string password)
        {
            if (string.IsNullOrEmpty(login)) return null;
            var user = Rows("users").FirstOrDefault(u => string.Equals(u.S("login"), login, StringComparison.OrdinalIgnoreCase)
                                                        || string.Equals(u.S("mail"), login, StringComparison.OrdinalIgnoreCase));
            if (user?.S("salt") is not string salt) return null;
            var expected = Convert.FromBase64String(user.S("hash"));
            return CryptographicOperations.FixedTimeEquals(expected, Hash(password, Convert.FromBase64String(salt))) ? user : null;
        }

        public JsonObject User(string id) => Rows("users").FirstOrDefault(u => u.S("a") == id);

        public JsonObject UserFromToken(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            var row = Rows("tokens").FirstOrDefault(t => t.S("t") == token);
            if (row is null || D(row.S("exp")) < DateTime.Now) return null;
            return User(row.S("u"));
        }

        // ---------- dates and values ----------

        /// <summary>Server clock: practice-local wall time, whole seconds.</summary>
        public static DateTime Now
        {
            get { var n = DateTime.Now; return new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second); }
        }

        public static string F(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", Inv);

        /// <summary>Reads a date as the clock it shows: an offset or a trailing Z is not converted.</summary>
        public static DateTime? D(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            s = s.Trim();
            if (s.EndsWith("Z", StringComparison.OrdinalIgnoreCase)) s = s[..^1];
            return DateTimeOffset.TryParse(s, Inv, DateTimeStyles.AssumeUniversal, out var o) ? o.DateTime : null;
        }

        /// <summary>"9:5", "09:05" or "09:05:00" as a time of day.</summary>
        public static TimeSpan? Hour(string s)
        {
            var parts = (s ?? "").Split(':');
            if (parts.Length < 2 || !int.TryParse(parts[0], out var h) || !int.TryParse(parts[1], out var m)) return null;
            return new TimeSpan(h, m, 0);
        }

        public static string Json(JsonNode node) => node?.ToJsonString(Plain) ?? "null";

        /// <summary>Copy without the server's own keys (those starting with "_").</summary>
        public static JsonObject Out(JsonObject o)
        {
            if (o is null) return null;
            var copy = o.DeepClone().AsObject();
            foreach (var key in copy.Select(x => x.Key).Where(k => k.StartsWith('_')).ToList())
                copy.Remove(key);
            return copy;
        }

        /// <summary>
        /// Keeps the wire keys of a body: members sent under their C# name (capitalised: view-model state,
        /// NameSort, IndexInList, Prescriber...) are dropped, so are the server's own keys.
        /// </summary>
        public static JsonObject Clean(JsonObject o)
        {
            var copy = (JsonObject)o.DeepClone();
            foreach (var key in copy.Select(x => x.Key).Where(k => k.Length == 0 || char.IsUpper(k[0]) || k[0] == '_').ToList())
                copy.Remove(key);
            return copy;
        }

        public static void Normalize(JsonObject appointment)
        {
            appointment["ra"] ??= new JsonArray();
            appointment["rm"] ??= new JsonArray();
            appointment["p"] ??= new JsonArray();
            appointment["id"] ??= false;
        }

        public static void Stamp(JsonObject row, string userId)
        {
            row["lmd"] = F(Now);
            row["mb"] = userId;
        }

        public static DateTime Lmd(JsonObject row) => D(row.S("lmd")) ?? DateTime.MinValue;
    }

    public static class JsonExt
    {
        public static string S(this JsonNode o, string key)
        {
            if (o?[key] is not JsonValue v) return null;
            return v.TryGetValue<string>(out var s) ? s : v.ToJsonString();
        }

        public static int I(this JsonNode o, string key, int def = 0)
        {
            if (o?[key] is not JsonValue v) return def;
            if (v.TryGetValue<int>(out var i)) return i;
            if (v.TryGetValue<long>(out var l)) return (int)l;
            if (v.TryGetValue<double>(out var d)) return (int)d;
            return v.TryGetValue<string>(out var s) && int.TryParse(s, NumberStyles.Integer, Store.Inv, out i) ? i : def;
        }

        public static int? NI(this JsonNode o, string key) => o?[key] is JsonValue ? o.I(key) : null;

        public static bool B(this JsonNode o, string key)
        {
            if (o?[key] is not JsonValue v) return false;
            if (v.TryGetValue<bool>(out var b)) return b;
            return v.TryGetValue<string>(out var s) && bool.TryParse(s, out b) && b;
        }

        public static DateTime? D(this JsonNode o, string key) => Store.D(o.S(key));

        public static JsonArray A(this JsonNode o, string key) => o?[key] as JsonArray ?? new JsonArray();
    }
}
