using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Request body for a search by name, around a place when coordinates are given.
    /// </summary>
    public class SearchRestaurantModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("query_word")]
        public string QueryWord { get; set; }

        [JsonProperty("query_city")]
        public string QueryCity { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("per_page")]
        public int PerPage { get; set; }
    }
}
