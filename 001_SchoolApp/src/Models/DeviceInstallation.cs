/*
 * Carries a device registration as JSON with camel-case keys; Tags starts as an empty list, so a
 * new instance serializes an empty array.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace SchoolApp.models
{
    public class DeviceInstallation
    {
        [JsonProperty("installationId")]
        public string InstallationId { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("pushChannel")]
        public string PushChannel { get; set; }

        [JsonProperty("tags")]
        public List<string> Tags { get; set; } = new List<string>();
    }
}
