/*
 * Xamarin.Forms view whose layout comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace SustainableRestaurants.Pages.UserControls
{
    public partial class SearchView : ContentView
    {
        public SearchView()
        {
            InitializeComponent();
        }
    }
}
