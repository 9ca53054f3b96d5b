/*
 * Code-behind for the start page; the constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace SustainableRestaurants
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
