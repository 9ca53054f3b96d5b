/* Stand-in for FreshMvvm's FreshNavigationContainer: the NavigationPage that page models push on. */
using Xamarin.Forms;

namespace FreshMvvm
{
    public class FreshNavigationContainer : NavigationPage
    {
        public FreshNavigationContainer(Page page, string navigationPageName = "MainNavigationContainer")
            : base(page)
        {
        }
    }
}
