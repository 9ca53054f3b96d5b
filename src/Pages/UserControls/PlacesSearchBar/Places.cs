/*
 * Calls the Places web service: suggestions for a typed text, and the coordinates of a suggested
 * place. BaseUrl is a setting, so the service can be pointed elsewhere.
 * A failed call gives null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SustainableRestaurants.Pages.UserControls.PlacesSearchBar
{
    public static class Places
    {
        /// <summary>
        /// One HttpClient shared by all calls for the life of the process, rather than one per
        /// request.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Read at each call, so a new value takes effect on the next request.
        /// </summary>
        public static string BaseUrl { get; set; } = "https://maps.googleapis.com/maps/api/place";

        public static async Task<AutoCompleteResult> GetPlaces(string text, string apiKey, PlaceType type)
        {
            // The types filter is empty for All, parenthesized for Regions and Cities, plain lower
            // case otherwise; e.g. Cities gives &types=(cities).
            var types = type == PlaceType.All ? "" : "&types=" + (type == PlaceType.Regions || type == PlaceType.Cities ? "(" + type.ToString().ToLowerInvariant() + ")" : type.ToString().ToLowerInvariant());
            // Text and key are escaped; a null key becomes an empty key parameter rather than an
            // error.
            var json = await GetJson(string.Format("{0}/autocomplete/json?input={1}&key={2}{3}", BaseUrl, Uri.EscapeDataString(text), Uri.EscapeDataString(apiKey ?? ""), types));
            return json?.ToObject<AutoCompleteResult>();
        }

        public static async Task<Place> GetPlace(string placeId, string apiKey, string language)
        {
            var json = await GetJson(string.Format("{0}/details/json?placeid={1}&key={2}{3}", BaseUrl, Uri.EscapeDataString(placeId), Uri.EscapeDataString(apiKey ?? ""), language == null ? "" : "&language=" + language));
            // A failed call or a reply without a result object gives null; each coordinate below
            // is null on its own when its path is missing.
            var result = json?["result"];
            if (result == null)
                return null;
            return new Place
            {
                Latitude = (double?)result["geometry"]?["location"]?["lat"],
                Longitude = (double?)result["geometry"]?["location"]?["lng"]
            };
        }

        private static async Task<JObject> GetJson(string url)
        {
            try
            {
                // Network errors, non-success statuses and unparsable bodies all land in the catch
                // and become null.
                return JObject.Parse(await client.GetStringAsync(url));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class AutoCompleteResult
    {
        /// <summary>
        /// Starts as an empty list, so a reply without a predictions key still gives a list rather
        /// than null.
        /// </summary>
        [JsonProperty("predictions")]
        public List<AutoCompletePrediction> AutoCompletePlaces { get; set; } = new List<AutoCompletePrediction>();
    }

    public class AutoCompletePrediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("place_id")]
        public string Place_ID { get; set; }
    }

    /// <summary>
    /// A place's details; the coordinates are null when the service gives none.
    /// </summary>
    public class Place
    {
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }
    }
}
