using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Request body for one restaurant's details; the restaurant id travels in the path.
    /// </summary>
    public class RestaurantDetailsRequestModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }
    }
}
