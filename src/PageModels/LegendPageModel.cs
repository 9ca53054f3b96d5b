/*
 * Backs a legend page whose only behaviour is BackCommand, which pops the page through
 * CoreMethods.
 */
using SustainableRestaurants.PageModels.BasePageModels;
using Xamarin.Forms;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Legend PageModels
    /// </summary>
    public class LegendPageModel : BasePageModel
    {
        public LegendPageModel()
        {
        }
        public Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    CoreMethods.PopPageModel(false, true);
                });
            }
        }

    }
}
