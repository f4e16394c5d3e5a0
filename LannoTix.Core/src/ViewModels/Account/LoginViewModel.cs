/*
 * Drives sign-in for the login screen through two paths that both end in ConfigureSettings.
 * Connect posts the typed credentials. AutoConnect reuses the stored username and password: it
 * trusts them when offline, and otherwise tests the saved token before falling back to a full
 * login. ConfigureSettings opens the user's database, stores the credentials with auto-connect on,
 * loads user settings, runs a first synchronization where needed and registers the push token.
 * Both paths usually run on the thread pool, so bound properties are mostly set through
 * App.InvokeOnMainThread. A true result means the user is signed in, online or not.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Services;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.ViewModels.Account
{
    public class LoginViewModel : ViewModelBase
    {
        private bool _isLogging;
        private string _login;
        private string _message;
        private string _inProgressMessage;
        private string _password;
        private string _url;
        private bool _isNewVersion;

        /// <summary>
        /// Every property setter here raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsLogging
        {
            get => _isLogging;
            set
            {
                if (Equals(_isLogging, value)) return;
                _isLogging = value;
                RaisePropertyChanged(nameof(IsLogging));
            }
        }

        public string Login
        {
            get => _login;
            set
            {
                if (Equals(_login, value)) return;
                _login = value;
                RaisePropertyChanged(nameof(Login));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                if (Equals(_message, value)) return;
                _message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        public string InProgressMessage
        {
            get => _inProgressMessage;
            set
            {
                if (Equals(_inProgressMessage, value)) return;
                _inProgressMessage = value;
                RaisePropertyChanged(nameof(InProgressMessage));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (Equals(_password, value)) return;
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }

        public string Url
        {
            get => _url;
            set
            {
                if (Equals(_url, value)) return;
                _url = value;
                RaisePropertyChanged(nameof(Url));
            }
        }

        public LoginViewModel() {}

        public async Task<bool> AutoConnect()
        {
            return await Task.Run(AutoConnectAsync);
        }
        
        public async Task<bool> Connect()
        {
            // Under tests the login runs on the calling context instead of the thread pool.
            if (App.IsTesting)
                return await ConnectAsync();
            return await Task.Run(ConnectAsync);
        }
        
        /// <summary>
        /// True only when online, a new-version notice is due and the server lists at least one
        /// version; IsLogging is reset in the finally even if the lookup throws.
        /// </summary>
        public async Task<bool> CheckVersion()
        {
            try
            {
                if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                    return false;
                if (!GlobalSettings.Current.ShouldNotifyNewVersion(false))
                    return false;
                
                IsLogging = true;
                var versions = await MobileUnity.Resolve<VersionService>().LastVersions();
                return versions?.Any() == true;
            }
            finally
            {
                IsLogging = false;   
            }
        }

        /// <summary>
        /// The order matters. Auto-login must be allowed. When offline, the stored session is
        /// accepted without checking the password. When online, an empty stored password fails.
        /// After that come a version-driven payload token test, then a plain token test, and last a
        /// full login.
        /// </summary>
        private async Task<bool> AutoConnectAsync()
        {
            var globalSettings = GlobalSettings.Current;

            if (!globalSettings.AutoLogin())
                return false;
                
            App.InvokeOnMainThread(() => { Login = globalSettings.LastUsername; });
            var fileService = MobileUnity.Resolve<IFileService>();
            var passwordCypher = globalSettings.LastPassword;
            // Reads back the value that ConfigureSettings stored through CypherString.
            var passwordClean = fileService.DecypherString(passwordCypher);
            
            MobileUnity.Resolve<ITracker>().Send("App", "Auto Connect");

            // Offline sign-in opens the last user's database and settings, starts the background
            // service on Android and returns true without any server check.
            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                await DbAccessor.Current.InitializeDb(globalSettings.LastUsername);
                UserSettings.Initialize(globalSettings.LastUsername);
                if (DeviceInfo.Platform == DevicePlatform.Android)
                    MobileUnity.Resolve<IServiceManager>()?.StartBackgroundService();
                return true;
            }

            if (string.IsNullOrEmpty(passwordClean))
                return false;

            App.InvokeOnMainThread(() => {
                IsLogging = true;
                InProgressMessage = "Connexion en cours...";
                Password = passwordClean;
                Login = globalSettings.LastUsername;
            });

            // Set again directly so ConnectAsync and ConfigureSettings see these values whenever
            // the queued main-thread action runs.
            Login = globalSettings.LastUsername;
            Password = passwordClean;

            var loginService = MobileUnity.Resolve<IAuthService>();

            //check new version
            var version = MobileUnity.Resolve<IAppLocalInfo>().VersionName;
            var userSettings = UserSettings.Current;
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            // Example: with the same version but a last login 8 days ago, 8 >= 7, so the payload
            // test runs; a version change alone also triggers it. If that test fails, control
            // falls through to the plain token test.
            if (version != userSettings.LastLoggedVersion || (now - userSettings.LastLoggedVersionDate).TotalDays >= 7)
            {
                IsNewVersion = true;
                if (await loginService.TestTokenWithPayload())
                {
                    userSettings.LastLoggedVersion = version;
                    userSettings.LastLoggedVersionDate = now;
                    userSettings.Save();
                
                    return await ConfigureSettings(Login, Password);
                }
            }
            
                
            //test token
            if (await loginService.TestToken())
                return await ConfigureSettings(Login, Password);
                
            // Both token tests failed, so a full login is tried with the restored credentials.
            return await ConnectAsync();
        }

        /// <summary>
        /// Only AutoConnectAsync sets this, and only to true.
        /// </summary>
        public bool IsNewVersion
        {
            get => _isNewVersion;
            private set
            {
                if (_isNewVersion == value) return;
                _isNewVersion = value;
                RaisePropertyChanged(nameof(IsNewVersion));
            }
        }
        
        /// <summary>
        /// The result comes from the first matching case. Being offline or having empty credentials
        /// fails with a message. A successful login configures with the new token. A 503 accepted
        /// for a returning user configures without a token. Any other failure turns auto-connect
        /// off.
        /// </summary>
        private async Task<bool> ConnectAsync()
        {
            App.InvokeOnMainThread(() => {
                IsLogging = true;
                InProgressMessage = "Connexion en cours...";
            });
            
            try
            {
                if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                    return ReturnMessage("Vous êtes actuellement hors ligne. Connectez vous à internet.");

                if (string.IsNullOrEmpty(Login) || string.IsNullOrEmpty(Password))
                    return ReturnMessage("Saisissez vos identifiants et mot de passe");

                var loginService = MobileUnity.Resolve<IAuthService>();
                var login = await loginService.Post(Login, Password);
                if (loginService.IsSuccess)
                    return await ConfigureSettings(Login, Password, login.Token);

                var settings = GlobalSettings.Current;
                // Example: the server answers 503, auto-login is on and the typed username and
                // password equal the stored ones, so the user signs in with the existing session.
                if (loginService.Status == HttpStatusCode.ServiceUnavailable && settings.AutoLogin() && MatchesLastCredentials())
                    return await ConfigureSettings(Login, Password);

                
                var message = loginService.Client.GetErrorMessage();
                // AutoConnect is turned off and saved before the server's error message is shown.
                settings.AutoConnect = false;
                GlobalSettings.Save();
                return ReturnMessage(message);
            }
            finally
            {
                // IsLogging is cleared on the main thread whichever path returned or threw.
                App.InvokeOnMainThread(() => { IsLogging = false; });
            }
        }

        private bool MatchesLastCredentials()
        {
            var settings = GlobalSettings.Current;
            // Both comparisons are ordinal, so case differences fail; an empty decoded password
            // never matches.
            if (!string.Equals(settings.LastUsername, Login, StringComparison.Ordinal))
                return false;

            var storedPassword = MobileUnity.Resolve<IFileService>().DecypherString(settings.LastPassword);
            return !string.IsNullOrEmpty(storedPassword) && string.Equals(storedPassword, Password, StringComparison.Ordinal);
        }

        /// <summary>
        /// Always returns false, so callers can return it directly as their failure result.
        /// </summary>
        private bool ReturnMessage(string message)
        {
            App.InvokeOnMainThread(() => { Message = message; });
            return false;
        }

        private async Task<bool> ConfigureSettings(string username, string password, string currentIdentityToken = null)
        {
            MobileUnity.Resolve<ITracker>().Send("App", "Connected");

            // This result decides below whether a full RefreshAll runs.
            var isDbCreated = await DbAccessor.Current.InitializeDb(username);

            var settings = GlobalSettings.Current;
            var fileService = MobileUnity.Resolve<IFileService>();
            settings.AutoConnect = true;
            settings.LastUsername = username;
            // Stored through CypherString and read back by DecypherString in AutoConnectAsync and
            // MatchesLastCredentials.
            settings.LastPassword = fileService.CypherString(password);
            GlobalSettings.Save();
                
            UserSettings.Initialize(username);
            // The identity token is replaced only when a fresh login supplied one; the
            // token-tested and 503 paths keep the saved token.
            if (!string.IsNullOrEmpty(currentIdentityToken))
                UserSettings.Current.IdentityToken = currentIdentityToken;
            UserSettings.Current.Save();
            
            // Sync and token-push failures are recorded on this trace rather than thrown; the
            // finally stops the timer and saves GlobalSettings, where AddSyncTrace registered the
            // trace.
            var syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.Start);
            syncTrace.StartTimer();

            try
            {
                InProgressMessage = "Synchronisation en cours...";
                await Task.Delay(100);

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    syncTrace.AddStep("Starting background service");
                    // Start automatic sync background service
                    MobileUnity.Resolve<IServiceManager>()?.StartBackgroundService();
                    syncTrace.AddStep("Background service started");
                    // The SMS build on Android only registers a launch shortcut and skips the
                    // first refresh; other Android builds and other platforms refresh only when
                    // isDbCreated is true.
                    if (AppConfigMobile.IsSmsApp)
                    {
                        try
                        {
                            // Ajout des actions raccourcies au démarrage
                            await AppActions.SetAsync(
                                new AppAction("launch_sms_reminders", "Envoyer les rappels SMS", icon: "appicon")
                            );
                        }
                        catch (FeatureNotSupportedException)
                        {
                            // noop if not supported
                        }
                    }
                    else if (isDbCreated)
                    {
                        await new SynchronizationViewModel(true).RefreshAll();
                        syncTrace.AddStep("All refreshed");
                    }
                }
                else
                {
                    if (isDbCreated)
                    {
                        await new SynchronizationViewModel(true).RefreshAll();
                        syncTrace.AddStep("All refreshed");
                    }
                }
                
                
                InProgressMessage = "Synchronisation terminée";
                
                // Enregistrer le token une fois connecté
                await PushTokenService.SendPushToken();
                syncTrace.AddStep("Token pushed");
            }
            catch (Exception e)
            {
                syncTrace.SetExceptionInfo(e, "Start exception");
            }
            finally
            {
                syncTrace.StopTimer();
                GlobalSettings.Save();
            }
            
            // True even when synchronization or the token push failed, since those errors stop at
            // the catch above.
            return true;
        }
    }
}
