namespace SustainableRestaurants.Models.LocalModels
{
    /// <summary>
    /// In-memory restaurant row for lists, holding the Realm favourite fields plus IsInFavourites,
    /// which is not persisted.
    /// </summary>
    public class FavouriteModel
    {
        /// <summary>
        /// Restaurant address
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Restaurant distance
        /// </summary>
        public string Distance { get; set; }

        /// <summary>
        /// Restaurant foe
        /// </summary>
        public int FoeCertification { get; set; }

        /// <summary>
        /// Restaurant fos
        /// </summary>
        public int FosCertification { get; set; }

        /// <summary>
        /// Restaurant id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Restaurant image
        /// </summary>
        public string ImageFirst { get; set; }

        /// <summary>
        /// Restaurant image second
        /// </summary>
        public string ImageSecond { get; set; }

        /// <summary>
        /// Restaurant image third
        /// </summary>
        public string ImageThird { get; set; }

        /// <summary>
        /// Restaurant image fourth
        /// </summary>
        public string ImageFourth { get; set; }

        /// <summary>
        /// Restaurant image fifth
        /// </summary>
        public string ImageFifth { get; set; }

        /// <summary>
        /// Restaurant latitude
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// Restaurant longitude
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// Restaurant name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Restaurant show distance
        /// </summary>
        public bool ShowDistance { get; set; }

        /// <summary>
        /// Restaurant status
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Restaurant gold
        /// </summary>
        public bool IsGold { get; set; }

        /// <summary>
        /// Restaurant isInFavourites
        /// </summary>
        public bool IsInFavourites { get; set; }
    }
}
