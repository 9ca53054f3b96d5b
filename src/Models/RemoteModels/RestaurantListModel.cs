using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Request body for the nearby list; coordinates are dot-decimal strings, empty when unknown.
    /// </summary>
    public class RestaurantListModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; } = 1;

        [JsonProperty("per_page")]
        public int PerPage { get; set; } = 20;
    }
}
