/*
 * Shapes the JSON exchanged with the OneSignal push service. Notification pairs a device list with
 * an outgoing message. The message's JsonProperty attributes set the wire names that
 * Newtonsoft.Json writes. The remaining classes describe a OneSignal user, its identity,
 * properties and subscriptions. They carry no attributes, so their lower-case property names are
 * written as JSON keys exactly as they stand.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace SchoolApp.Shared.Models.Notification
{
    public class Notification
    {
        public List<string> Devices { get; set; }
        public OneSignalApiPushNotificationMessage Message { get; set; }
    }

    /// <summary>
    /// Title, Subtitle and Body are dictionaries, so one message can carry several versions of each
    /// text, one per key. Newtonsoft writes each of them as a JSON object.
    /// </summary>
    public class OneSignalApiPushNotificationMessage
    {
        [JsonProperty("app_id")]
        public string ApplicationId { get; set; }

        [JsonProperty("include_player_ids")]
        public string[] PlayerIds { get; set; }

        [JsonProperty("headings")]
        public Dictionary<string, string> Title { get; set; }

        [JsonProperty("subtitle")]
        public Dictionary<string, string> Subtitle { get; set; }

        [JsonProperty("contents")]
        public Dictionary<string, string> Body { get; set; }

        [JsonProperty("data")]
        public Dictionary<string, string> AdditionalData { get; set; }

        [JsonProperty("buttons")]
        public List<ActionButtonDto> ActionButtons { get; set; }

        [JsonProperty("send_after")]
        public string SendAfterTime { get; set; }

        /// <summary>
        /// Has no initializer, so it stays 0 unless a caller sets it.
        /// </summary>
        [JsonProperty("ttl")]
        public int TimeToLive { get; set; }

        /// <summary>
        /// This field and the three after it start with fixed defaults, so a message built without
        /// touching them still carries these values.
        /// </summary>
        [JsonProperty("ios_badgeType")] 
        public string IosBadgeType { get; set; } = "Increase";

        [JsonProperty("ios_badgeCount")] 
        public int IosBadgeCount { get; set; } = 1;

        [JsonProperty("priority")] 
        public int Priority { get; set; } = 9;

        [JsonProperty("ios_interruption_level")] 
        public string InterruptionLevel { get; set; } = "active";

        public class ActionButtonDto
        {
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("text")]
            public string Text { get; set; }
        }
    }

    public class OneSignalUser
    {
        public Properties properties { get; set; }
        public Identity identity { get; set; }
        public List<Subscription> subscriptions { get; set; }
    }

    public class Identity
    {
        public string external_id { get; set; }
        public string onesignal_id { get; set; }
    }

    /// <summary>
    /// Holds a single tag whose JSON key is the literal KEY.
    /// </summary>
    public class Tags
    {
        public string KEY { get; set; }
    }

    public class UserIdentity
    {
        public string onesignal_id { get; set; }
        public string external_id { get; set; }
        public string custom_alias_label { get; set; }
    }

    public class OneSignalUserIdentity
    {
        /// <summary>
        /// The attribute repeats the property's own name, so the key written is the same as without
        /// it.
        /// </summary>
        [JsonProperty("identity")]
        public UserIdentity identity { get; set; }
    }

    public class Properties
    {
        public Tags tags { get; set; }
        public string language { get; set; }
        public string timezone_id { get; set; }
    }

    public class Subscription
    {
        public string id { get; set; }
        public string type { get; set; }
        public string token { get; set; }
        public bool enabled { get; set; }
    }
}
