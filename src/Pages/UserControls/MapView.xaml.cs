/*
 * Hosts a Google map and a carousel and hands both to a RestaurantListPageModel taken from the
 * binding context. When the binding context becomes that page model, the view stores it, shares
 * the map and carousel with it, sets the cluster buckets and awaits the current position. On each
 * size allocation it shares the map again and centres it on the current position. Pin selections
 * and camera idle events are passed on to the stored page model.
 */
using SustainableRestaurants.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using PanCardView;

namespace SustainableRestaurants.Pages.UserControls
{
    public partial class MapView : ContentView
    {
        /// <summary>
        /// Set only in OnBindingContextChanged; both event handlers do nothing while it is null.
        /// </summary>
        private RestaurantListPageModel PageModel;

        public MapView()
        {
            InitializeComponent();
        }

        protected async override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null && BindingContext is RestaurantListPageModel)
            {
                this.PageModel = BindingContext as RestaurantListPageModel;
            }
            else
            {
                // Any other binding context keeps the previously stored PageModel and skips the
                // map setup.
                return;
            }

            if (Map != null && this.PageModel != null)
            {
                this.PageModel.MapCarouselView = this.carousel;
                this.PageModel.Map = this.Map; // Safe MapView dependency!
                this.Map.ClusterOptions.ResetBuckets();

                // Each cluster size threshold pairs with the colour at the same index, so the two
                // arrays must stay the same length.
                int[] numbers = { 10, 50, 100, 500, 1000, 5000, 10000 };
                Color[] colors = {
                    Color.FromHex("#e51b13"),
                    Color.FromHex("#e51b13"),
                    Color.FromHex("#e51b13"),
                    Color.FromHex("#e51b13"),
                    Color.FromHex("#e51b13"),
                    Color.FromHex("#e51b13"),
                    Color.FromHex("#e51b13")
                };
                this.Map.ClusterOptions.SetBuckets(numbers, colors);
                
                // The returned position is not used here; zoom controls are turned off only after
                // this call completes.
                await this.PageModel?.GetCurrentPosition();
                this.Map.UiSettings.ZoomControlsEnabled = false;
            }
        }

        protected async override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (BindingContext is RestaurantListPageModel restaurantListPageModel)
            {
                Position position = await restaurantListPageModel?.GetCurrentPosition();

                if (Map != null)
                {
                    restaurantListPageModel.Map = this.Map; // Safe MapView dependency!

                    // Centres the map on the position with a 500 m radius and animates the move,
                    // so every resize re-centres the map.
                    this.Map.MoveToRegion(MapSpan.FromCenterAndRadius(position, Distance.FromMeters(500)), true);
                }
            }
        }

        void Handle_SelectedPinChanged(object sender, SelectedPinChangedEventArgs e)
        {
            if (e.SelectedPin != null && this.PageModel != null)
            {
                this.PageModel.PinClicked(e.SelectedPin);
            }
        }

        private void Handle_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            if (PageModel != null)
            {
                // Until StatusCamera exceeds 1, each idle only increments it; after that, each
                // idle stores the camera target and shows the load-more button.
                if (this.PageModel.StatusCamera > 1)
                {
                    this.PageModel.NewCameraLatitude = e.Position.Target.Latitude;
                    this.PageModel.NewCameraLongitude = e.Position.Target.Longitude;

                    this.PageModel.IsBtnLoadMoreVisible = true;
                }
                else
                {
                    this.PageModel.StatusCamera++;
                }
            }
        }
    }
}
