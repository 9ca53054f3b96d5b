/*
 * Lists the place categories available to the places search bar.
 */
namespace SustainableRestaurants.Pages.UserControls.PlacesSearchBar
{
    public enum PlaceType
    {
        All,
        Geocode,
        Address,
        Establishment,
        Regions,
        Cities
    }
}
