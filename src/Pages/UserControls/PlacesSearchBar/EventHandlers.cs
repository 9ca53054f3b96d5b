/*
 * Defines the callback signature for delivering place autocomplete results to subscribers.
 */
namespace SustainableRestaurants.Pages.UserControls.PlacesSearchBar
{
    public delegate void PlacesRetrievedEventHandler(object sender, AutoCompleteResult result);
}
