/*
 * Json.NET maps one restaurant search result from snake_case JSON keys onto these properties. Only
 * the first image is carried, and coordinates stay as strings.
 */
using Newtonsoft.Json;

namespace SustainableRestaurants.Models.RemoteModels
{
    public class SearchRestaurantResponseModel
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("foe_certification")]
        public int FoeCertification { get; set; }

        [JsonProperty("fos_certification")]
        public int FosCertification { get; set; }

        /// <summary>
        /// The JSON key gold_member maps to GoldMember here; no property is named IsGold.
        /// </summary>
        [JsonProperty("gold_member")]
        public bool GoldMember { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("image_first")]
        public string ImageFirst { get; set; }
        
        /// <summary>
        /// Latitude and longitude stay as text, as received, so any numeric use needs parsing
        /// first.
        /// </summary>
        [JsonProperty("latitude")]
        public string Latitude { get; set; }
        
        [JsonProperty("longitude")]
        public string Longitude { get; set; }
        
        [JsonProperty("name")]
        public string Name { get; set; }
        
        [JsonProperty("status")]
        public int Status { get; set; }
    }
}
