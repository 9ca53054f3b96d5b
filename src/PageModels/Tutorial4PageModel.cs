using FreshMvvm;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Tutorial4 PageModels: the last tutorial page, whose Continue leaves the tutorial for good.
    /// </summary>
    public class Tutorial4PageModel : BasePageModel
    {
        /// <summary>
        /// Stores that the tutorial was seen and opens the tabs, as App.InitPage does on the next
        /// start.
        /// </summary>
        public Command ContinueCommand
        {
            get
            {
                return new Command(() =>
                {
                    Preferences.Set(GlobalConstants.TUTORIAL_PREFERENCES, false);
                    Application.Current.MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<TabRootPageModel>());
                });
            }
        }
    }
}
