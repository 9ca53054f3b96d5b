/*
 * Json.NET target for the device-info reply. It carries the same settings fields as
 * UpdateDeviceInfoModel plus status, a numeric id read from the "$id" key, and a nested
 * LastLocation object.
 */
using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    public class UpdateDeviceInfoResponseModel
    {
        /// <summary>
        /// This Id is a long, while UpdateLocationResponseModel reads the same key into an int.
        /// </summary>
        [JsonProperty("$id")]
        public long Id { get; set; }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        [JsonProperty("last_location")]
        public LastLocation LastLocation { get; set; }

        [JsonProperty("miles")]
        public bool Miles { get; set; }

        [JsonProperty("notification")]
        public bool Notification { get; set; }

        [JsonProperty("push_token")]
        public string PushToken { get; set; }

        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
