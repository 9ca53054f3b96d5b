/*
 * Xamarin.Forms content page whose constructor builds its XAML-declared layout.
 */
using Xamarin.Forms;

namespace SustainableRestaurants.Pages
{
    public partial class Tutorial2Page : ContentPage
    {
        public Tutorial2Page()
        {
            // Must run first so named XAML elements exist before use.
            InitializeComponent();
        }
    }
}
