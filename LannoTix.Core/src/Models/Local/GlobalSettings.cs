/*
 * Keeps the app's local settings and sync trace history in one shared instance, Current, stored as
 * JSON with short property names. Initialize must run first: it loads Current from the file, or
 * creates a fresh instance, under the static lock. Every later Save writes Current back and trims
 * the sync traces to the newest 30. The instance helpers change their own fields and call the
 * static Save, so their changes reach the file only when the instance is Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Helpers;
using Newtonsoft.Json;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.FileSystem;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Models.Local
{
    public class GlobalSettings
    {
        /// <summary>
        /// One static lock is shared by Initialize, Save and AddSyncTrace, so loading, adding
        /// traces and writing the file never interleave across threads.
        /// </summary>
        private static readonly object TraceLock = new object();
        public GlobalSettings()
        {
            // Each new instance gets a value from 0 to Int32.MaxValue - 1. When Newtonsoft
            // rebuilds the settings from JSON, it runs this constructor and then overwrites
            // RandomId with the stored "ri" value, so a saved id stays the same across loads.
            RandomId = new Random().Next(Int32.MaxValue);
        }

        [JsonProperty(PropertyName = "u")]
        public string LastUsername { get; set; }

        [JsonProperty(PropertyName = "p")]
        public string LastPassword { get; set; }

        [JsonProperty(PropertyName = "a")]
        public bool AutoConnect { get; set; }

        [JsonProperty(PropertyName = "n")]
        public int LastNotificationId { get; set; }
        
        [JsonProperty(PropertyName = "ls")]
        public DateTime LastSmsBackground { get; set; }

        [JsonProperty(PropertyName = "lvc")]
        public DateTime LastVersionCheck { get; set; }

        [JsonProperty(PropertyName = "lv")]
        public IEnumerable<ApplicationVersion> LastVersions { get; set; }
        
        [JsonProperty(PropertyName = "smst")]
        public Dictionary<string, string> SmsReminderTexts { get; set; }
        
        [JsonProperty(PropertyName = "pt")]
        public string PushToken { get; set; }
        
        [JsonProperty(PropertyName = "opt")]
        public string OldPushToken { get; set; }
        
        [JsonProperty(PropertyName = "st")]
        public List<SyncTrace> SyncTraces { get; set; }
        
        [JsonProperty(PropertyName = "lc")]
        public int LaunchCount  { get; set; }
        
        [JsonProperty(PropertyName = "lnvn")]
        public DateTime? LastNewVersionNotification { get; set; }
        
        [JsonProperty(PropertyName = "lnvn1")]
        public DateTime? LastNewVersionDeviceNotification { get; set; }
        
        [JsonProperty(PropertyName = "ri")]
        public int RandomId { get; set; }

        /// <summary>
        /// This field is private and has no JsonProperty, so it is not serialized. After a load it
        /// is null, and AddMessage and AddStep do nothing until AddSyncTrace has run.
        /// </summary>
        private SyncTrace _currentTrace;

        public SyncTrace AddSyncTrace(SyncType type)
        {
            lock (TraceLock)
            {
                var trace = new SyncTrace(type);
                if (SyncTraces == null)
                {
                    SyncTraces = new List<SyncTrace>();
                }

                _currentTrace = trace;
                SyncTraces.Add(_currentTrace);
                return _currentTrace;
            }
        }

        public void AddMessage(string message)
        {
            if (_currentTrace == null) return;
            _currentTrace.Timer += message + "\n";
        }

        public void AddStep(string message)
        {
            if (_currentTrace == null) return;
            _currentTrace.AddStep(message);
        }

        public static GlobalSettings Current { get; private set; }

        private readonly object _notificationLock = new object();

        /// <summary>
        /// Returns the incremented value: with LastNotificationId at 5 it stores 6, saves and
        /// returns 6. The instance lock stops two callers on the same instance from getting the
        /// same id.
        /// </summary>
        public int GetNotificationId()
        {
            int id;
            lock (_notificationLock)
            {
                id = LastNotificationId;
                LastNotificationId = id + 1;
                Save();
                id = LastNotificationId;
            }

            return id;
        }

        /// <summary>
        /// Each channel keeps its own date, so the in-app prompt and the device notification are
        /// each allowed once per day, independently of each other.
        /// </summary>
        public bool ShouldNotifyNewVersion(bool notification = false)
        {
            if (!notification)
            {
                return ShouldNotifyNewVersionBase();
            }
            return ShouldNotifyNewVersionByDeviceNotification();
        }
        private bool ShouldNotifyNewVersionBase()
        {
            // Only local calendar dates are compared. If the last prompt was stored yesterday at
            // 23:59 and it is now 00:01, the dates differ, so today is stored, saved and true is
            // returned. A second call on the same day returns false, and the very first call
            // records today and returns true.
            var now = DateTime.Now.Date;
            if (!LastNewVersionNotification.HasValue)
            {
                LastNewVersionNotification = now;
                Save();
                return true;
            }

            var lastNVNDate = LastNewVersionNotification.Value;
            if (lastNVNDate.Date == now)
            {
                return false;
            }

            LastNewVersionNotification = now;
            Save();
            return true;
        }
        private bool ShouldNotifyNewVersionByDeviceNotification()
        {
            var now = DateTime.Now.Date;
            if (!LastNewVersionDeviceNotification.HasValue)
            {
                LastNewVersionDeviceNotification = now;
                Save();
                return true;
            }

            var lastNVNDate = LastNewVersionDeviceNotification.Value;
            if (lastNVNDate.Date == now)
            {
                return false;
            }

            LastNewVersionDeviceNotification = now;
            Save();
            return true;
        }
        public bool AutoLogin()
        {
            return AutoConnect && !string.IsNullOrEmpty(LastUsername);
        }

        private const string Filename = "local-settings.dat";
        private const string TestFilename = "test-local-settings.dat";

        /// <summary>
        /// Returns false only when the settings file does not exist, after creating fresh settings.
        /// An already loaded Current, an empty file and unparseable JSON all return true.
        /// </summary>
        public static bool Initialize(bool isBackGround = false)
        {
            lock (TraceLock)
            {
                if (Current != null) return true;

                var fileService = MobileUnity.Resolve<IFileService>();

                if (!fileService.FileExists(GetFileName()))
                {
                    Current = new GlobalSettings();
                    if (isBackGround)
                    {
                        LogHelper.ReportErrorOrSave(
                            new MobileExceptionReport()
                            {
                                Message = "Cannot initialize global settings"
                            },
                            false);
                    }
                    return false;
                }

                var content = fileService.ReadFileContent(GetFileName());

                if (string.IsNullOrEmpty(content))
                {
                    Current = new GlobalSettings();
                    return true;
                }

                // Only a JsonReaderException is absorbed here. Current then stays null and is
                // replaced with defaults below, so a malformed file yields default settings
                // instead of failing.
                try
                {
                    Current = JsonConvert.DeserializeObject<GlobalSettings>(content);
                }
                catch (JsonReaderException)
                {
                }

                if (Current == null)
                {
                    Current = new GlobalSettings();
                }

                return true;
            }
        }

        private static string GetFileName()
        {
            return (App.IsTesting ? TestFilename : Filename);
        }

        public static void Save()
        {
            lock (TraceLock)
            {
                var traces = Current.SyncTraces;
                // Traces are appended at the end of the list, so with 35 traces Skip(5) drops the
                // five oldest and keeps the newest 30.
                if (traces != null && traces.Any() && traces.Count > 30)
                {
                    Current.SyncTraces = Current.SyncTraces.Skip(traces.Count - 30).ToList();
                }

                var fileService = MobileUnity.Resolve<IFileService>();

                // Current must already be set by Initialize, because the traces above are read
                // from it.
                var content = JsonConvert.SerializeObject(Current);
                fileService.WriteOrCreate(GetFileName(), content);
            }
        }
    }
}
