/*
 * Request body that Json.NET writes under snake_case keys: the device ID, the push token, the
 * notification and miles flags, and the language string.
 */
using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{ 
    public class UpdateDeviceInfoModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("push_token")]
        public string PushToken { get; set; }

        [JsonProperty("notification")]
        public bool Notification { get; set; }

        [JsonProperty("miles")]
        public bool Miles { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }
    }
}
