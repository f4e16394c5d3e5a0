// Stands in for the practice app's REST backend, which can't be had here.
// ASP.NET Core minimal API bound to 127.0.0.1. It starts from a seed file (users with a password, offices,
// patients, appointments...) and answers only from what it holds and what it is sent.
//   dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080 --seed stubs/Backend/seed.example.json --data /tmp/backend-data
// Options: --seed <file> (read when <data>/store.json doesn't exist yet), --data <folder> (default: a new
// temporary folder), --page-size <n> (rows per page of the paged syncs, default 500).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Backend
{
    public static class Program
    {
        public static void Main(string[] args) => Create(args).Run();

        /// <summary>The configured server, not started yet (tests start it in their own process).</summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.WebHost.ConfigureKestrel(o => o.Limits.MaxRequestBodySize = 200 * 1024 * 1024);

            var dataDir = builder.Configuration["data"] ?? Path.Combine(Path.GetTempPath(), "backend-" + Guid.NewGuid().ToString("N"));
            var store = new Store(dataDir, builder.Configuration["seed"]);
            var pageSize = int.TryParse(builder.Configuration["page-size"], out var n) && n > 0 ? n : 500;

            var app = builder.Build();
            var api = new Api(store, pageSize);
            api.Use(app);
            api.Map(app);
            return app;
        }
    }

    public partial class Api
    {
        readonly Store db;
        readonly int pageSize;
        readonly SemaphoreSlim gate = new(1, 1);
        static readonly TimeSpan TokenLife = TimeSpan.FromDays(60);

        public Api(Store store, int pageSize)
        {
            db = store;
            this.pageSize = pageSize;
        }

        /// <summary>One request at a time; the token is required except on the anonymous routes.</summary>
        public void Use(WebApplication app)
        {
            app.Use(async (c, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    var path = (c.Request.Path.Value ?? "").TrimEnd('/').ToLowerInvariant();
                    var anonymous = path is "/api/account" or "/api/account/forgot" or "/api/tutorials" or "/api/version" or "/api/error" or "/api/contact"
                                    || (path == "/api/auth" && HttpMethods.IsPost(c.Request.Method));
                    if (!anonymous)
                    {
                        var header = c.Request.Headers.Authorization.ToString();
                        var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : c.Request.Query["access_token"].ToString();
                        var user = db.UserFromToken(token);
                        if (user is null)
                        {
                            await Err(401, "Session expirée, veuillez vous reconnecter").ExecuteAsync(c);
                            return;
                        }
                        // Sliding lifetime: the background sync reuses the token for a long time.
                        db.Rows("tokens").First(t => t.S("t") == token)["exp"] = Store.F(Store.Now + TokenLife);
                        c.Items["user"] = user;
                    }
                    // A change is saved before its answer leaves (a client that has the answer finds it in the store),
                    // and at the latest before the next request starts.
                    var saved = HttpMethods.IsGet(c.Request.Method);
                    void Save()
                    {
                        if (!saved) db.Save();
                        saved = true;
                    }
                    c.Response.OnStarting(() =>
                    {
                        Save();
                        return Task.CompletedTask;
                    });
                    try
                    {
                        await next();
                    }
                    finally
                    {
                        Save();
                    }
                }
                finally
                {
                    gate.Release();
                }
            });
        }

        public void Map(WebApplication app)
        {
            app.MapPost("/api/Auth", H(Login));
            app.MapGet("/api/Auth", () => J(new JsonObject()));
            app.MapPost("/api/Auth/Payload", H(AuthPayload));
            app.MapPost("/api/account", H(CreateAccount));
            app.MapPost("/api/account/Forgot", H(Forgot));
            app.MapGet("/api/Version", Versions);
            app.MapPost("/api/PushToken", H(PushToken));
            app.MapDelete("/api/PushToken", DeletePushToken);
            app.MapPost("/api/SmsTrace", H(c => Keep(c, "smsTraces")));
            app.MapPost("/api/error", H(c => Keep(c, "errors")));
            app.MapPost("/api/contact", H(c => Keep(c, "contacts")));
            app.MapGet("/api/Office/Physicians", OfficePhysicians);
            app.MapGet("/api/Office/SharedPhysicians", (HttpContext c) => J(new JsonArray(SmsShared(Uid(c)).Select(id => SmsColor(db.User(id))).ToArray())));
            app.MapGet("/api/Parameters", Parameters);
            app.MapGet("/api/Tutorials", () => db.Db["tutorials"] is JsonObject t ? J(t) : Err(404, "Aucun tutoriel"));
            app.MapGet("/api/Quotation", () => db.Db["quotation"] is JsonObject q ? J(q) : Err(404, "Aucune cotation"));
            MapAppointments(app);
            MapPatients(app);
            MapOthers(app);
        }

        // ---------- helpers ----------

        /// <summary>Types an async handler as a Delegate route handler: given as a RequestDelegate its IResult would be dropped.</summary>
        static Func<HttpContext, Task<IResult>> H(Func<HttpContext, Task<IResult>> handler) => handler;

        public static IResult J(JsonNode node, int status = 200) => Results.Content(Store.Json(node), "application/json", Encoding.UTF8, status);

        /// <summary>Error envelope; MessageType 9 = Error.</summary>
        public static IResult Err(int status, string message, IEnumerable<string> messages = null)
        {
            var list = new JsonArray((messages ?? new[] { message }).Select(m => (JsonNode)new JsonObject { ["Message"] = m, ["MessageType"] = 9 }).ToArray());
            return J(new JsonObject { ["Message"] = message, ["Messages"] = list }, status);
        }

        static JsonObject Me(HttpContext c) => (JsonObject)c.Items["user"];

        static string Uid(HttpContext c) => Me(c).S("a");

        static string Q(HttpContext c, string key) => c.Request.Query[key].FirstOrDefault();

        static bool QB(HttpContext c, string key) => bool.TryParse(Q(c, key), out var b) && b;

        static async Task<JsonObject> Body(HttpContext c)
        {
            try
            {
                return await JsonNode.ParseAsync(c.Request.Body) as JsonObject;
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        /// <summary>The "lmd" (or other) query date; missing means everything (DateTime.MinValue).</summary>
        static DateTime? QDate(HttpContext c, string key = "lmd")
        {
            var s = Q(c, key);
            return string.IsNullOrEmpty(s) ? DateTime.MinValue : Store.D(s);
        }

        IEnumerable<int> OfficesOf(string uid) => db.Rows("officeRelations").Where(r => r.S("a") == uid && !r.B("d")).Select(r => r.I("b"));

        /// <summary>The user and the physicians sharing an office with them (HasLeft = false).</summary>
        List<string> Colleagues(string uid)
        {
            var offices = OfficesOf(uid).ToHashSet();
            return db.Rows("officeRelations").Where(r => offices.Contains(r.I("b")) && !r.B("d")).Select(r => r.S("a"))
                .Prepend(uid).Where(id => db.User(id) is not null).Distinct().ToList();
        }

        List<string> Scope(HttpContext c) => QB(c, "isOffice") ? Colleagues(Uid(c)) : new List<string> { Uid(c) };

        /// <summary>Physicians whose reminders the user sends: the user and the colleagues who share their SMS.</summary>
        List<string> SmsShared(string uid) => Colleagues(uid).Where(id => id == uid || db.User(id).B("sms")).ToList();

        /// <summary>A physician id the user may act for: empty means the user, else a colleague.</summary>
        string Physician(HttpContext c, string id)
        {
            if (string.IsNullOrEmpty(id)) return Uid(c);
            return Colleagues(Uid(c)).Contains(id) ? id : null;
        }

        static JsonObject OfficePhysician(JsonObject user)
        {
            var o = new JsonObject();
            foreach (var key in "abcdefghijklmnop".Select(ch => ch.ToString()))
                if (user[key] is JsonNode v) o[key] = v.DeepClone();
            return o;
        }

        static JsonObject SmsColor(JsonObject user) => new() { ["aid"] = user.S("a"), ["col"] = user.I("o"), ["n"] = user.S("i"), ["f"] = user.S("j") };

        /// <summary>Rows changed since "lmd" (>=, the clients upsert), oldest first; deleted rows are left out of a first sync.</summary>
        List<JsonObject> Since(string table, DateTime from, Func<JsonObject, bool> visible) =>
            db.Rows(table).Where(visible).Where(r => Store.Lmd(r) >= from && (from > DateTime.MinValue || !r.B("id")))
                .OrderBy(Store.Lmd).ThenBy(r => r.I("i")).ToList();

        /// <summary>
        /// One page: the rows of the boundary second, then up to pageSize newer rows, never splitting a
        /// second; "b" (ShouldRetry) tells that newer rows remain, and such a page is never empty.
        /// </summary>
        JsonObject Page(List<JsonObject> rows, DateTime from, Func<JsonObject, JsonObject> shape)
        {
            var page = rows.TakeWhile(r => Store.Lmd(r) == from).ToList();
            var count = 0;
            foreach (var r in rows.Skip(page.Count))
            {
                if (count >= pageSize && Store.Lmd(r) != Store.Lmd(page[^1])) break;
                page.Add(r);
                count++;
            }
            return new JsonObject { ["a"] = new JsonArray(page.Select(shape).ToArray()), ["b"] = page.Count < rows.Count };
        }

        // ---------- auth and account ----------

        async Task<IResult> Login(HttpContext c)
        {
            var body = await Body(c);
            var user = db.CheckPassword(body.S("Login") ?? body.S("login"), body.S("Password") ?? body.S("password"));
            if (user is null)
                return Err(401, "Identifiant ou mot de passe incorrect");
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).Replace('+', '-').Replace('/', '_').TrimEnd('=');
            db.T("tokens").Add(new JsonObject { ["t"] = token, ["u"] = user.S("a"), ["c"] = Store.F(Store.Now), ["exp"] = Store.F(Store.Now + TokenLife) });
            return J(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = (int)TokenLife.TotalSeconds });
        }

        async Task<IResult> AuthPayload(HttpContext c)
        {
            var body = await Body(c);
            if (body is null) return Err(400, "Requête invalide");
            body["_date"] = Store.F(Store.Now);
            Me(c)["payload"] = body;
            return J(new JsonObject());
        }

        async Task<IResult> CreateAccount(HttpContext c)
        {
            var b = await Body(c);
            if (b is null) return Err(400, "Requête invalide");
            string login = b.S("u"), mail = b.S("m"), password = b.S("p");
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(login)) errors.Add("Nom d'utilisateur requis");
            else if (db.Rows("users").Any(u => string.Equals(u.S("login"), login, StringComparison.OrdinalIgnoreCase))) errors.Add("Nom d'utilisateur déjà utilisé");
            if (string.IsNullOrWhiteSpace(mail) || !mail.Contains('@')) errors.Add("Email invalide");
            else if (db.Rows("users").Any(u => string.Equals(u.S("mail"), mail, StringComparison.OrdinalIgnoreCase))) errors.Add("Email déjà utilisé");
            if ((password ?? "").Length < 6) errors.Add("Mot de passe trop court");
            if (password != b.S("cp")) errors.Add("Les mots de passe ne correspondent pas");
            if (errors.Count > 0)
                return Err(412, string.Join("\n", errors), errors);

            var user = new JsonObject
            {
                ["a"] = Guid.NewGuid().ToString(), ["b"] = $"{b.S("n")} {b.S("f")}".Trim(), ["e"] = b.S("ad"), ["f"] = b.NI("z"),
                ["g"] = b.S("c"), ["h"] = b.I("cn"), ["i"] = b.S("n"), ["j"] = b.S("f"), ["login"] = login, ["mail"] = mail,
                ["phones"] = b.A("pn").DeepClone(), ["created"] = Store.F(Store.Now),
            };
            Store.SetPassword(user, password);
            db.T("users").Add(user);
            return J(new JsonObject());
        }

        async Task<IResult> Forgot(HttpContext c)
        {
            var b = await Body(c);
            var content = b.S("a");
            var user = db.Rows("users").FirstOrDefault(u => !string.IsNullOrEmpty(content)
                && (string.Equals(u.S("mail"), content, StringComparison.OrdinalIgnoreCase) || string.Equals(u.S("login"), content, StringComparison.OrdinalIgnoreCase)));
            if (user is null)
                return Err(404, "Aucun compte ne correspond à " + content);
            db.T("forgot").Add(new JsonObject { ["u"] = user.S("a"), ["password"] = b.B("b"), ["date"] = Store.F(Store.Now) });
            return J(new JsonObject());
        }

        // ---------- small routes ----------

        /// <summary>Versions of that app type strictly newer than the one sent, newest first.</summary>
        IResult Versions(HttpContext c)
        {
            var type = int.TryParse(Q(c, "type"), out var t) ? t : -1;
            var current = Q(c, "version") ?? "";
            bool Newer(string v) => Version.TryParse(v, out var a) && Version.TryParse(current, out var b) ? a > b : string.CompareOrdinal(v, current) > 0;
            var rows = db.Rows("versions").Where(v => v.I("_type") == type && Newer(v.S("a"))).OrderByDescending(v => v.I("b"));
            return J(new JsonArray(rows.Select(Store.Out).ToArray()));
        }

        async Task<IResult> PushToken(HttpContext c)
        {
            var b = await Body(c);
            if (string.IsNullOrEmpty(b?.S("a"))) return Err(400, "Jeton manquant");
            var tokens = db.T("pushTokens");
            foreach (var old in db.Rows("pushTokens").Where(x => x.S("a") == b.S("a")).ToList())
                tokens.Remove(old);
            var row = Store.Clean(b);
            row["_u"] = Uid(c);
            row["_date"] = Store.F(Store.Now);
            tokens.Add(row);
            return J(new JsonObject());
        }

        IResult DeletePushToken(HttpContext c)
        {
            var token = Q(c, "token");
            foreach (var old in db.Rows("pushTokens").Where(x => x.S("a") == token && x.S("_u") == Uid(c)).ToList())
                db.T("pushTokens").Remove(old);
            return J(new JsonObject());
        }

        /// <summary>Stores a body as sent (SMS traces, crash reports, contact messages).</summary>
        async Task<IResult> Keep(HttpContext c, string table)
        {
            var b = await Body(c);
            if (b is null) return Err(400, "Requête invalide");
            if (c.Items["user"] is JsonObject) b["_u"] = Uid(c);
            b["_received"] = Store.F(Store.Now);
            db.T(table).Add(b);
            return J(new JsonObject());
        }

        IResult OfficePhysicians(HttpContext c)
        {
            var me = Me(c);
            var ids = Colleagues(Uid(c));
            var relations = db.Rows("officeRelations").Where(r => ids.Contains(r.S("a"))).Select(Store.Out).ToList();
            foreach (var r in relations) r["e"] ??= new JsonArray();
            var officeIds = relations.Select(r => r.I("b")).ToHashSet();
            return J(new JsonObject
            {
                ["a"] = Uid(c),
                ["b"] = new JsonArray(ids.Select(db.User).OrderBy(u => u.I("l")).Select(OfficePhysician).ToArray()),
                ["c"] = new JsonArray(relations.ToArray()),
                ["d"] = new JsonArray(db.Rows("offices").Where(o => officeIds.Contains(o.I("a"))).Select(Store.Out).ToArray()),
                ["e"] = me.B("shouldDisconnect"),
                ["f"] = me["logoutDate"]?.DeepClone(),
                ["g"] = me["limitationStart"]?.DeepClone(),
                ["h"] = me["limitationEnd"]?.DeepClone(),
            });
        }

        /// <summary>The physician's parameters when newer than "lmd" (or on a first sync), else 304.</summary>
        IResult Parameters(HttpContext c)
        {
            if (QDate(c) is not DateTime from) return Err(400, "Date invalide");
            var all = db.O("parameters");
            if (all[Uid(c)] is not JsonObject p)
            {
                p = new JsonObject { ["id"] = false };
                Store.Stamp(p, Uid(c));
                all[Uid(c)] = p;
                db.Save();
            }
            return from == DateTime.MinValue || Store.Lmd(p) > from ? J(Store.Out(p)) : Results.StatusCode(304);
        }
    }
}
