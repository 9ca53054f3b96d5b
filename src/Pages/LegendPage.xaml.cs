/*
 * Builds the legend page from its markup, hides the navigation bar, and keeps iOS content inside
 * the safe area.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace SustainableRestaurants.Pages
{
    public partial class LegendPage : ContentPage
    {
        public LegendPage()
        {
            InitializeComponent();
            // The page draws its own back arrow bound to BackCommand.
            NavigationPage.SetHasNavigationBar(this, false);
            On<iOS>().SetUseSafeArea(true);
        }
    }
}
