/*
 * Holds a token-endpoint reply whose snake_case keys match the OAuth 2.0 access token response.
 */
using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    public class UserAccessTokenModel
    {

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// expires_in is kept as a string, so a numeric JSON value arrives as text and needs
        /// parsing before use.
        /// </summary>
        [JsonProperty("expires_in")]
        public string ExpiresIn { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }
    }
}
