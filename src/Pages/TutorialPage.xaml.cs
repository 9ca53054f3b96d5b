/*
 * Builds a swipeable carousel of four tutorial screens. Each screen is resolved through FreshMvvm
 * from its page model, which returns the page paired with that model.
 */
using SustainableRestaurants.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : CarouselPage
    {
        public TutorialPage()
        {
            InitializeComponent();

            // Keeps the carousel content inside the iOS safe area and hides the navigation bar, so
            // the tutorial screens fill the view.
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            NavigationPage.SetHasNavigationBar(this, false);

            var tutorialPage1 = FreshMvvm.FreshPageModelResolver.ResolvePageModel<Tutorial1PageModel>();
            var tutorialPage2 = FreshMvvm.FreshPageModelResolver.ResolvePageModel<Tutorial2PageModel>();
            var tutorialPage3 = FreshMvvm.FreshPageModelResolver.ResolvePageModel<Tutorial3PageModel>();
            var tutorialPage4 = FreshMvvm.FreshPageModelResolver.ResolvePageModel<Tutorial4PageModel>();

            // The order of adding sets the swipe order; each cast throws InvalidCastException if
            // the resolved page is not a ContentPage.
            Children.Add((ContentPage)tutorialPage1);
            Children.Add((ContentPage)tutorialPage2);
            Children.Add((ContentPage)tutorialPage3);
            Children.Add((ContentPage)tutorialPage4);          

        }
    }
}
