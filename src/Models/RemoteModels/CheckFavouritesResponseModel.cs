using Newtonsoft.Json;
using System.Collections.Generic;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// Server reply naming the favourites that are still listed.
    /// </summary>
    public class CheckFavouritesResponseModel
    {
        [JsonProperty("favourites")]
        public List<long> Favourites { get; set; }
    }
}
