using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Request body for the token endpoint, for both the client-credentials and the password grant.
    /// </summary>
    public class GetAccessTokenModel
    {
        [JsonProperty("grant_type")]
        public string GrantType { get; set; }

        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("client_secret")]
        public string ClientSecret { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
