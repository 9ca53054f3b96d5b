using SustainableRestaurants.PageModels.BasePageModels;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Tutorial3 PageModels: the page binds nothing of its own.
    /// </summary>
    public class Tutorial3PageModel : BasePageModel
    {
    }
}
