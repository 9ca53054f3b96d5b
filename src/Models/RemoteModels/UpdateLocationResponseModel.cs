/*
 * Json.NET targets for the location-update reply. UpdateLocationResponseModel holds the device
 * settings and status, and its last_location object deserializes into LastLocation, which
 * UpdateDeviceInfoResponseModel also uses.
 */
using Newtonsoft.Json;
using System;

namespace SustainableRestaurants.Models.RemoteModels
{
    public class LastLocation
    {
        /// <summary>
        /// Json.NET parses created_at into a DateTime, and it fails on text it cannot read as a
        /// date.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }


        [JsonProperty("longitude")]
        public string Longitude { get; set; }
    }
    public class UpdateLocationResponseModel
    {

        /// <summary>
        /// This Id is an int, so a "$id" value above int range fails to deserialize here.
        /// </summary>
        [JsonProperty("$id")]
        public int Id { get; set; }

        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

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
