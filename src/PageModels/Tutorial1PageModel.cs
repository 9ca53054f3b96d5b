using SustainableRestaurants.PageModels.BasePageModels;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Tutorial1 PageModels: the page binds nothing of its own.
    /// </summary>
    public class Tutorial1PageModel : BasePageModel
    {
    }
}
