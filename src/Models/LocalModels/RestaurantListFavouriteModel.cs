using Realms;

namespace SustainableRestaurants.Models.LocalModels
{
    /// <summary>
    /// Persisted favourite stored by Realm; property names and types form the stored schema, so
    /// renaming or retyping a property changes that schema. Preserve keeps each member from being
    /// stripped by the linker, since Realm reaches them only by reflection. This type has no
    /// IsInFavourites field, so that flag must be set again when rows are loaded into
    /// FavouriteModel.
    /// </summary>
    public class RestaurantListFavouriteModel : RealmObject
    {
        /// <summary>
        /// Restaurant address
        /// </summary>
        [Preserve(AllMembers = true)]
        public string Address { get; set; }

        /// <summary>
        /// Restaurant distance
        /// </summary>
        [Preserve(AllMembers = true)]
        public string Distance { get; set; }

        /// <summary>
        /// Restaurant foe
        /// </summary>
        [Preserve(AllMembers = true)]
        public int FoeCertification { get; set; }

        /// <summary>
        /// Restaurant fos
        /// </summary>
        [Preserve(AllMembers = true)]
        public int FosCertification { get; set; }

        /// <summary>
        /// Restaurant id
        /// </summary>
        [Preserve(AllMembers = true)]
        public long Id { get; set; }

        /// <summary>
        /// Restaurant image
        /// </summary>
        [Preserve(AllMembers = true)]
        public string ImageFirst { get; set; }

        /// <summary>
        /// Restaurant image second
        /// </summary>
        [Preserve(AllMembers = true)]
        public string ImageSecond { get; set; }

        /// <summary>
        /// Restaurant image third
        /// </summary>
        [Preserve(AllMembers = true)]
        public string ImageThird { get; set; }

        /// <summary>
        /// Restaurant image fourth
        /// </summary>
        [Preserve(AllMembers = true)]
        public string ImageFourth { get; set; }

        /// <summary>
        /// Restaurant image fifth
        /// </summary>
        [Preserve(AllMembers = true)]
        public string ImageFifth { get; set; }

        /// <summary>
        /// Restaurant latitude
        /// </summary>
        [Preserve(AllMembers = true)]
        public string Latitude { get; set; }

        /// <summary>
        /// Restaurant longitude
        /// </summary>
        [Preserve(AllMembers = true)]
        public string Longitude { get; set; }

        /// <summary>
        /// Restaurant name
        /// </summary>
        [Preserve(AllMembers = true)]
        public string Name { get; set; }

        /// <summary>
        /// Restaurant show distance
        /// </summary>
        [Preserve(AllMembers = true)]
        public bool ShowDistance { get; set; }

        /// <summary>
        /// Restaurant status
        /// </summary>
        [Preserve(AllMembers = true)]
        public int Status { get; set; }

        /// <summary>
        /// Restaurant gold
        /// </summary>
        [Preserve(AllMembers = true)]
        public bool IsGold { get; set; }
    }
}
