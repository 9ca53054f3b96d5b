/*
 * A Xamarin.Forms page whose content is declared in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tutorial1Page : ContentPage
    {
        #region Ctors

        public Tutorial1Page()
        {
            // Loads the controls declared in XAML; without this call the page stays empty.
            InitializeComponent();
        }

        #endregion
    }
}
