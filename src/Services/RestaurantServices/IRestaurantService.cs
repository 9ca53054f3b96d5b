/*
 * Declares restaurant queries: listing and searching both return lists of the same response model,
 * while the details call returns a single item; every call requires a token.
 */
using SustainableRestaurants.Models.RemoteModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SustainableRestaurants.Services.RestaurantServices
{
    public interface IRestaurantService
    {
        Task<List<RestaurantListResponseModel>> GetRestaurantListAsync(RestaurantListModel model, string token);
        /// <summary>
        /// The restaurant id is passed separately from the request model.
        /// </summary>
        Task<RestaurantDetailsResponseModel> GetRestaurantDetailsAsync(RestaurantDetailsRequestModel model, string token, long id);
        Task<List<RestaurantListResponseModel>> SearchRestaurantAsync(SearchRestaurantModel model, string token);
    }
}
