using Newtonsoft.Json;
using System.Collections.Generic;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Request body listing the ids of the stored favourites, to learn which are still listed.
    /// </summary>
    public class CheckFavouritesModel
    {
        [JsonProperty("device_id")]
        public string DeviceId { get; set; }

        [JsonProperty("favourites")]
        public List<long> Favourites { get; set; }
    }
}
