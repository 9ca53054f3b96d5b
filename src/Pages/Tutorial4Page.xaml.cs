/*
 * Code-behind for a page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tutorial4Page
    {
        public Tutorial4Page()
        {
            // Builds the controls declared in XAML before they are used.
            InitializeComponent();
        }
    }
}
