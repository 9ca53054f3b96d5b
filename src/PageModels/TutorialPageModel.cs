using SustainableRestaurants.PageModels.BasePageModels;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Tutorial PageModels: the page binds nothing of its own.
    /// </summary>
    public class TutorialPageModel : BasePageModel
    {
    }
}
