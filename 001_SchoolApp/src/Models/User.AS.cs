/*
 * Newtonsoft.Json model for a user profile, with each property mapped to a snake_case JSON key.
 */
using Newtonsoft.Json;

namespace SchoolApp.models
{
    /// <summary>
    /// The JsonProperty names decide the wire format; for example, the JSON key "given_name" fills
    /// GivenName and "verified_email" fills the bool VerifiedEmail.
    /// </summary>
    [JsonObject]
    public class User
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("verified_email")]
        public bool VerifiedEmail { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("given_name")]
        public string GivenName { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }
    }

}
