/*
 * A search bar that asks the Places web service for suggestions once its text is long enough, and
 * hands them on through PlacesRetrieved.
 */
using Xamarin.Forms;

namespace SustainableRestaurants.Pages.UserControls.PlacesSearchBar
{
    public class PlacesBar : SearchBar
    {
        public event PlacesRetrievedEventHandler PlacesRetrieved;

        public string ApiKey { get; set; }

        public PlaceType Type { get; set; } = PlaceType.All;

        public int MinimumSearchText { get; set; } = 3;

        public PlacesBar()
        {
            TextChanged += async (s, e) =>
            {
                if ((e.NewTextValue ?? "").Length < MinimumSearchText)
                    return;
                var result = await Places.GetPlaces(e.NewTextValue, ApiKey, Type);
                // A slower reply for an older text is dropped.
                if (Text == e.NewTextValue)
                    PlacesRetrieved?.Invoke(this, result ?? new AutoCompleteResult());
            };
        }
    }
}
