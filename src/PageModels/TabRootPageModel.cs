using SustainableRestaurants.PageModels.BasePageModels;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// TabRoot PageModels: the page binds nothing of its own.
    /// </summary>
    public class TabRootPageModel : BasePageModel
    {
    }
}
