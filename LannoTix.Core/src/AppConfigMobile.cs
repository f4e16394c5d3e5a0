using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;

namespace LannoTix.Core
{
    /// <summary>
    /// This holds build-wide constants as statics and device or app details per instance for
    /// IAppLocalInfo.
    /// </summary>
    public class AppConfigMobile : IAppLocalInfo
    {
        #region Launch

        /// <summary>
        /// Returns true if this build is SmsApp
        /// </summary>
        public static bool IsSmsApp { get; set; }

        /// <summary>
        /// Returns true if this build is not SmsApp
        /// </summary>
        public static bool IsNotSmsApp => !IsSmsApp;
        #endregion

        #region Constants
        public const string EffectBaseName = "MRK";

        public const string MailRegex = @"^[a-zA-Z0-9_\.-]+@([a-zA-Z0-9-]+\.)+[a-zA-Z]{2,6}$";

        public const string AppCenterAndroidKey = "<APPCENTER_ANDROID_KEY>";

        public const string AppCenterAndroidSmsKey = "<APPCENTER_ANDROID_SMS_KEY>";

        public const string AppCenterIosKey = "<APPCENTER_IOS_KEY>";

        // APP_URL points the app at another server (the stand-in of stubs/Backend for runs and tests).
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("APP_URL") ?? "https://app.example/";

        public const string DefaultUserName = "";

        //Only for test purpose
        public const bool UseFakeSesamCards = false;
        public const string FakeSesamCardName = "ADRDEUX01";

        /*Sms Section*/
        public const string SmsTextIntroduction = "Bonjour, c'est votre kiné.";

        /// <summary>
        /// "%%d" is a literal placeholder in the text and is not a format specifier here; the code
        /// that sends the SMS must replace it with the appointment date.
        /// </summary>
        public const string ReminderSmsText = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
        public const string SuggestionSmsText = "Bonjour, c'est votre kiné. Pour rappel, vous avez rendez-vous le %%d. Bonne journée!";
        public const string NoPhoneNumberFound = "Aucun numéro trouvé.";

        //Settings (shared preferences)
        public const string ForcetolocalcolorKey = "ForceToLocalColor";
        public const string DontShowWarningKey = "dontShowWarning";
        public const string LaunchCountKey = "launchCount";

        /// <summary>
        /// This is the upper bound on the number of recurrences, for example 52 weekly repeats
        /// covering a year.
        /// </summary>
        public const int MaxRecurrence = 52;

        /// <summary>
        /// Cache delay for repositories
        /// </summary>
        public const int RepositoryCacheDelay = 2;
        #endregion

        #region Properties
        //General Information
        public AppType AppType { get; set; }
        public string VersionName { get; set; }

        //Device information
        public string DeviceInfo { get; set; }
        public string DeviceUserName { get; set; }
        public string DeviceDomainName { get; set; }


        public string OsVersion { get; set; }
        public string Manufacturer { get; set; }
        public string Platform { get; set; }
        #endregion
    }
}
