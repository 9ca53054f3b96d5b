using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// One restaurant of the nearby list or of a search; IsInFavourites is set by the app and not sent.
    /// </summary>
    public class RestaurantListResponseModel : SearchRestaurantResponseModel
    {
        [JsonProperty("distance")]
        public string Distance { get; set; }

        [JsonProperty("show_distance")]
        public bool ShowDistance { get; set; }

        [JsonProperty("image_second")]
        public string ImageSecond { get; set; }

        [JsonProperty("image_third")]
        public string ImageThird { get; set; }

        [JsonProperty("image_fourth")]
        public string ImageFourth { get; set; }

        [JsonProperty("image_fifth")]
        public string ImageFifth { get; set; }

        [JsonIgnore]
        public bool IsInFavourites { get; set; }
    }
}
