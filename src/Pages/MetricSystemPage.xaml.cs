/*
 * Loads the page's markup, then hides the navigation bar and keeps content within the iOS safe
 * area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SustainableRestaurants.Pages
{
    public partial class MetricSystemPage : ContentPage
    {
        public MetricSystemPage()
        {
            InitializeComponent();

            // The markup draws its own back arrow and title row, so the default bar is hidden.
            NavigationPage.SetHasNavigationBar(this, false);
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
