namespace SustainableRestaurants.Models.LocalModels
{
    /// <summary>
    /// Selectable list entry whose IsSelected flag drives the selection state shown in the list.
    /// </summary>
    public class LMSModel
    {
        /// <summary>
        /// lms id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// lms title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// is lms selected
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
