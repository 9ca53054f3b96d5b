/*
 * Xamarin.Forms page whose content is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Tutorial3Page : ContentPage
	{
		public Tutorial3Page()
		{
			// Builds the controls declared in the page's XAML.
			InitializeComponent();
		}
	}
}
