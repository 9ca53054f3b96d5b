/*
 * Holds one restaurant's details as Newtonsoft.Json reads them from the reply, each property bound
 * to its snake_case key by a JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    /// <summary>
    /// One restaurant's details; Distance is not sent, the app copies it from the list row.
    /// </summary>
    public class RestaurantDetailsResponseModel
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        /// <summary>
        /// Certification levels arrive as integers; a key missing from the reply leaves 0.
        /// </summary>
        [JsonProperty("fos_certification")]
        public int FosCertification { get; set; }

        [JsonProperty("foe_certification")]
        public int FoeCertification { get; set; }

        /// <summary>
        /// A missing gold_member key leaves false.
        /// </summary>
        [JsonProperty("gold_member")]
        public bool GoldMember { get; set; }

        /// <summary>
        /// Two description fields, each under its own key; choosing which one to show is left to
        /// the caller.
        /// </summary>
        [JsonProperty("desc_ita")]
        public string DescIta { get; set; }

        [JsonProperty("desc_eng")]
        public string DescEng { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("tripadvisor_link")]
        public string TripadvisorLink { get; set; }

        [JsonProperty("delivery_link")]
        public string DeliveryLink { get; set; }

        /// <summary>
        /// Up to five image addresses, each under a separate key; a missing one stays null.
        /// </summary>
        [JsonProperty("image_first")]
        public string ImageFirst { get; set; }

        [JsonProperty("image_second")]
        public string ImageSecond { get; set; }

        [JsonProperty("image_third")]
        public string ImageThird { get; set; }

        [JsonProperty("image_fourth")]
        public string ImageFourth { get; set; }

        [JsonProperty("image_fifth")]
        public string ImageFifth { get; set; }

        /// <summary>
        /// JsonIgnore keeps Distance out of both reading and writing, so a distance key in the
        /// reply would not fill it.
        /// </summary>
        [JsonIgnore]
        public string Distance { get; set; }
    }
}
