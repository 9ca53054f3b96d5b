/*
 * Builds the page's controls from its markup, then keeps its content clear of iOS notches and
 * bars.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages
{
    public partial class FavouritesListPage : ContentPage
    {
        public FavouritesListPage()
        {
            InitializeComponent();

            // Only iOS reads this setting; other platforms ignore it.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
