namespace SustainableRestaurants.Models.LocalModels
{
    /// <summary>
    /// One autocomplete suggestion; PlaceID is the key used to resolve the suggestion to a
    /// location.
    /// </summary>
    public class AutocompleteModel
    {
        /// <summary>
        /// Autocomplete name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Autocomplete placeId
        /// </summary>
        public string PlaceID { get; set; }
    }
}
