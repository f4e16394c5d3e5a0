/*
 * Captures an exception's message, stack trace and runtime type together with the app platform,
 * version and user name as a JSON report. The parameterless constructor fills the environment
 * fields from the resolved IAppLocalInfo, the app config and the user settings. The
 * single-exception constructor chains to it and then adds the exception details, while the
 * four-argument one takes the environment values from its caller.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using Mobile.Core.Helpers;
using Newtonsoft.Json;
using System;

namespace LannoTix.Core.Models.Api
{
    public class MobileExceptionReport
    {
        #region Constructors
        /// <summary>
        /// Does not chain to the parameterless constructor, so nothing is resolved; a null
        /// exception returns early and leaves every property unset, platform, version and username
        /// included.
        /// </summary>
        public MobileExceptionReport(Exception e, string platform, string version, string username)
        {
            if (e == null)
            {
                return;
            }
            Message = e.Message;
            StackTrace = e.StackTrace;
            Type = e.GetType().ToString();
            Platform = platform;
            Version = version;
            Username = username;
        }

        /// <summary>
        /// Because this() runs first, a null exception still yields a report with platform, version
        /// and username filled in.
        /// </summary>
        public MobileExceptionReport(Exception e) : this()
        {
            if (e == null)
            {
                return;
            }
            Message = e.Message;
            StackTrace = e.StackTrace;
            Type = e.GetType().ToString();
        }

        public MobileExceptionReport()
        {
            var appLocaleInfo = MobileUnity.Resolve<IAppLocalInfo>();
            // IAppLocalInfo may not resolve; the platform then falls back to a fixed text and
            // Version stays null.
            var platform = appLocaleInfo?.Platform ?? "Idiom not found";
            var version = appLocaleInfo?.VersionName;

            if (AppConfigMobile.IsSmsApp)
            {
                platform += " SMS";
            }

            Platform = platform;
            Version = version;
            Username = UserSettings.GetUserName();
        }
        #endregion

        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }
        [JsonProperty(PropertyName = "s")]
        public string StackTrace { get; set; }
        [JsonProperty(PropertyName = "t")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "p")]
        public string Platform { get; set; }
        [JsonProperty(PropertyName = "v")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "u")]
        public string Username { get; set; }
    }
}
