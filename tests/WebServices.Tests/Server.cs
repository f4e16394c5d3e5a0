using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using LannoTix.Core;
using LannoTix.Core.Models.Local;
using LannoTix.Core.WebServices;
using Microsoft.AspNetCore.Builder;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WebServices.Tests
{
    /// <summary>
    /// The stand-in backend (stubs/Backend) started in the test process from Seed, one per test, on the port APP_URL and APPOINTMENTS_URL name,
    /// with the clients built as App.RegisterWebServices builds them.
    /// </summary>
    internal sealed class Server : IAsyncDisposable
    {
        /// <summary>
        /// The ids of the seed's first two users, the physicians the tests sign in as and check
        /// against.
        /// </summary>
        public const string Martin = "8f0c5a52-0000-4000-8000-000000000001";
        public const string Durand = "8f0c5a52-0000-4000-8000-000000000002";
        /// <summary>
        /// A static field initializer, so it runs before the static constructor body that builds
        /// the URLs from it.
        /// </summary>
        static readonly int Port = FreePort();

        readonly WebApplication _app;
        public string DataDir { get; }

        static Server()
        {
            Environment.SetEnvironmentVariable("APP_URL", $"http://127.0.0.1:{Port}/");
            Environment.SetEnvironmentVariable("APPOINTMENTS_URL", $"http://127.0.0.1:{Port}/");
            // Registers the date service and the file proxy that the clients resolve.
            MobileUnity.RegisterType<IDateTimeService, DateTimeService>();
            MobileUnity.RegisterInstance(DispatchProxy.Create<IFileService, NoFiles>());
        }

        Server(WebApplication app, string dataDir)
        {
            _app = app;
            DataDir = dataDir;
        }

        public static async Task<Server> Start()
        {
            // Layout: dataDir holds seed.json and the store directory; only the store path is kept
            // as DataDir.
            var dataDir = Path.Combine(Path.GetTempPath(), "webservices-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            var seed = Path.Combine(dataDir, "seed.json");
            File.WriteAllText(seed, Seed);
            // A page size of 2 makes any list of more than two rows come in several pages.
            var app = Backend.Program.Create(new[] { "--urls", $"http://127.0.0.1:{Port}", "--seed", seed, "--data", Path.Combine(dataDir, "store"), "--page-size", "2" });
            await app.StartAsync();
            // New settings (no token yet) for a user name never used before.
            UserSettings.Initialize(Guid.NewGuid().ToString("N"));
            return new Server(app, Path.Combine(dataDir, "store"));
        }

        /// <summary>
        /// The token is taken from UserSettings.Current through a function, so clients built before
        /// SignIn get the token it stores, and a null Current gives a null token.
        /// </summary>
        public static IRestService Rest() => new RestServiceBase(AppConfigMobile.BaseUrl, () => UserSettings.Current?.IdentityToken, () => 0);

        /// <summary>Signs in as Dr Martin and keeps the token where the app keeps it.</summary>
        public static async Task SignIn()
        {
            // The seed's login and password for Dr Martin.
            var login = await new AuthRestService(Rest()).Post("amartin", "kine-2024");
            UserSettings.Current.IdentityToken = login.Token;
        }

        /// <summary>A table of what the server saved.</summary>
        public JsonArray Stored(string table) => JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "store.json")))[table]?.AsArray();

        public async ValueTask DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
            // The parent of DataDir is the directory Start created, so the seed file goes too.
            Directory.Delete(Path.GetDirectoryName(DataDir), true);
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free loopback port, which is read back before the
            // listener is stopped.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>No settings file on disk: UserSettings starts from its defaults.</summary>
        public class NoFiles : DispatchProxy
        {
            /// <summary>
            /// FileExists answers false and WriteOrCreate does nothing; any other file call throws
            /// NotSupportedException with the method's name.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => method.Name switch
            {
                "FileExists" => false,
                "WriteOrCreate" => null,
                _ => throw new NotSupportedException(method.Name),
            };
        }

        // Dates "@+1 09:00" are tomorrow at 09:00 for the server. Martin, Durand and Leroux share office 1 (Leroux
        // doesn't share SMS), Blanc is in office 2. Appointments are changed one second apart ("lmd").
        const string Seed = """
        {
          "users": [
            { "a": "8f0c5a52-0000-4000-8000-000000000001", "b": "MARTIN Anne", "i": "MARTIN", "j": "Anne", "l": 0, "o": 3, "login": "amartin", "mail": "anne.martin@example.org", "password": "kine-2024", "sms": true },
            { "a": "8f0c5a52-0000-4000-8000-000000000002", "b": "DURAND Paul", "i": "DURAND", "j": "Paul", "l": 1, "o": 5, "login": "pdurand", "password": "kine-2024", "sms": true },
            { "a": "8f0c5a52-0000-4000-8000-000000000003", "b": "LEROUX Marc", "i": "LEROUX", "j": "Marc", "l": 2, "login": "mleroux", "password": "kine-2024" },
            { "a": "8f0c5a52-0000-4000-8000-000000000004", "b": "BLANC Eve", "i": "BLANC", "j": "Eve", "login": "eblanc", "password": "kine-2024", "sms": true }
          ],
          "offices": [ { "a": 1, "b": "Cabinet des Lilas" }, { "a": 2, "b": "Cabinet du Port" } ],
          "versions": [
            { "a": "1.4.0.0", "b": 140, "_type": 4 }, { "a": "2.0.0.0", "b": 200, "d": "Rappels du cabinet", "_type": 4 }, { "a": "3.0.0.0", "b": 300, "_type": 2 }
          ],
          "officeRelations": [
            { "a": "8f0c5a52-0000-4000-8000-000000000001", "b": 1, "d": false },
            { "a": "8f0c5a52-0000-4000-8000-000000000002", "b": 1, "d": false },
            { "a": "8f0c5a52-0000-4000-8000-000000000003", "b": 1, "d": false },
            { "a": "8f0c5a52-0000-4000-8000-000000000004", "b": 2, "d": false }
          ],
          "parameters": { "8f0c5a52-0000-4000-8000-000000000001": { "o": 8, "p": 19, "q": 2 } },
          "patients": [
            { "i": 1, "n": "BERNARD", "f": "Julie", "pn": [ { "i": 1, "p": "0612345678", "t": 4, "pa": 1 } ] },
            { "i": 2, "n": "PETIT", "f": "Louis", "pn": [ { "i": 2, "p": "0145678901", "t": 1, "pa": 2 }, { "i": 3, "p": "07 98 76 54 32", "t": 0, "pa": 2 } ] },
            { "i": 3, "n": "ROUX", "f": "Emma", "pn": [ { "i": 4, "p": "0623456789", "t": 4, "pa": 3 } ] },
            { "i": 4, "n": "GIRARD", "f": "Hugo", "pn": [] }
          ],
          "relations": [
            { "id": 1, "phid": "8f0c5a52-0000-4000-8000-000000000001", "paid": 1 },
            { "id": 2, "phid": "8f0c5a52-0000-4000-8000-000000000001", "paid": 2 },
            { "id": 3, "phid": "8f0c5a52-0000-4000-8000-000000000002", "paid": 3 },
            { "id": 4, "phid": "8f0c5a52-0000-4000-8000-000000000001", "paid": 4 }
          ],
          "appointments": [
            { "i": 1, "s": "BERNARD Julie", "sa": 2, "st": "@+1 09:00", "et": "@+1 09:30", "phid": "8f0c5a52-0000-4000-8000-000000000001", "paid": 1, "lmd": "@-1 08:00" },
            { "i": 2, "s": "PETIT Louis", "sa": 1, "st": "@+1 10:00", "et": "@+1 10:30", "phid": "8f0c5a52-0000-4000-8000-000000000001", "paid": 2, "lmd": "@-1 08:01" },
            { "i": 3, "s": "", "sa": 0, "st": "@+1 11:00", "et": "@+1 11:30", "phid": "8f0c5a52-0000-4000-8000-000000000001", "lmd": "@-1 08:02" },
            { "i": 4, "s": "Réunion", "sa": 2, "ip": true, "st": "@+1 12:00", "et": "@+1 13:00", "phid": "8f0c5a52-0000-4000-8000-000000000001", "lmd": "@-1 08:03" },
            { "i": 5, "s": "ROUX Emma", "sa": 2, "st": "@+1 14:00", "et": "@+1 14:45", "phid": "8f0c5a52-0000-4000-8000-000000000002", "paid": 3, "lmd": "@-1 08:04" },
            { "i": 6, "s": "BERNARD Julie", "sa": 5, "st": "@+1 15:00", "et": "@+1 15:30", "phid": "8f0c5a52-0000-4000-8000-000000000001", "paid": 1, "lmd": "@-1 08:05" }
          ]
        }
        """;
    }
}
