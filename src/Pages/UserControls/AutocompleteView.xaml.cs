/*
 * A reusable content view whose layout comes from its XAML; the code-behind only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutocompleteView : ContentView
    {
        public AutocompleteView()
        {
            InitializeComponent();
        }
    }
}
