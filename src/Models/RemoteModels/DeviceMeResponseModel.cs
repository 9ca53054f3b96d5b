using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// The device record the server holds; its id is needed for the device update calls.
    /// </summary>
    public class DeviceMeResponseModel
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }
}
