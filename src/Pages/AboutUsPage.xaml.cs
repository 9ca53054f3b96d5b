/*
 * Loads the page layout from XAML, then applies an iOS-only safe-area setting.
 */
namespace SustainableRestaurants.Pages
{
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

    public partial class AboutUsPage : ContentPage
    {
        public AboutUsPage()
        {
            this.InitializeComponent();

            // Only the iOS renderer reads this, insetting content away from screen edges.
            this.On<iOS>().SetUseSafeArea(true);
        }
    }
}
