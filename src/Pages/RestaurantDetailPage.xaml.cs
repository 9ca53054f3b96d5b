/*
 * Hands the map from the layout to the RestaurantDetailPageModel once it becomes the binding
 * context, centres the map on the model's coordinates and has the model set its pins, all under a
 * loading overlay.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using SustainableRestaurants.PageModels;
using Acr.UserDialogs;
using Xamarin.Forms.GoogleMaps;
using SustainableRestaurants.Models;

namespace SustainableRestaurants.Pages
{
    public partial class RestaurantDetailPage : ContentPage
    {
        public RestaurantDetailPage()
        {
            InitializeComponent();

            // The layout draws its own back arrow and tap area, both bound to BackCommand, in
            // place of the system bar.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            On<iOS>().SetUseSafeArea(true);


        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is RestaurantDetailPageModel PageModel)
            {

                UserDialogs.Instance.ShowLoading("", MaskType.Black);

                if (Map != null)
                {
                    // The model gets the map before SetMapPins is called.
                    PageModel.Map = Map;
                    Position center = new Position(PageModel.Latitude, PageModel.Longitude);
                    // Shows about one kilometre around the restaurant.
                    Map.MoveToRegion(MapSpan.FromCenterAndRadius(center, Distance.FromMeters(1000)));
                    PageModel.SetMapPins();

                    Map.UiSettings.ZoomControlsEnabled = false;
                }
                UserDialogs.Instance.HideLoading();

            }

        }
    }
}
