/*
 * Holds the run flag, user name and database version, which Newtonsoft.Json writes under the short
 * keys in the attributes; FileName is a fixed file name.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Local
{
    public class AgentSettings
    {
        public const string FileName = "AgentSettings.ini";

        [JsonProperty(PropertyName = "iar")]
        public bool IsApplicationRunning { get; set; }

        [JsonProperty(PropertyName = "u")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "d")]
        public int DatabaseVersion { get; set; }
    }
}
