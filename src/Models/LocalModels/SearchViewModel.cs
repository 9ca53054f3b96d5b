using Realms;

namespace SustainableRestaurants.Models.LocalModels
{
    /// <summary>
    /// Persisted search entry stored by Realm; changing its properties changes the stored schema.
    /// IsNameSearchText chooses whether NameSearchText or AddressSearchText was used. The
    /// autocomplete coordinates are strings and may be empty when no suggestion was picked.
    /// </summary>
    public class SearchViewModel : RealmObject
    {
        /// <summary>
        /// search full text
        /// </summary>
        [Preserve(AllMembers = true)]
        public string SearchText { get; set; }

        /// <summary>
        /// search by name text
        /// </summary>
        [Preserve(AllMembers = true)]
        public string NameSearchText { get; set; }

        /// <summary>
        /// search by address text
        /// </summary>
        [Preserve(AllMembers = true)]
        public string AddressSearchText { get; set; }

        /// <summary>
        /// isNameSearch
        /// </summary>
        [Preserve(AllMembers = true)]
        public bool IsNameSearchText { get; set; }

        /// <summary>
        /// AutocompleteLatitude
        /// </summary>
        [Preserve(AllMembers = true)]
        public string AutocompleteLatitude { get; set; }

        /// <summary>
        /// AutocompleteLongitude
        /// </summary>
        [Preserve(AllMembers = true)]
        public string AutocompleteLongitude { get; set; }
    }
}
