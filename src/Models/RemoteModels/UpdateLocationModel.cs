/*
 * Request body that pairs a device ID with latitude and longitude, all serialized as JSON strings
 * under snake_case keys.
 */
using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    public class UpdateLocationModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }
        [JsonProperty("longitude")]
        public string Longitude { get; set; }
    }

}
