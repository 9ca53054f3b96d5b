using SustainableRestaurants.PageModels.BasePageModels;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Tutorial2 PageModels: the page binds nothing of its own.
    /// </summary>
    public class Tutorial2PageModel : BasePageModel
    {
    }
}
