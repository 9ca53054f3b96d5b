using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Request body that names the device, for its registration and for reading its record.
    /// </summary>
    public class DeviceRegisterModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }
    }
}
