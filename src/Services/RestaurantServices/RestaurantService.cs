/*
 * Fetches restaurant data from the backend. Each method appends a path to GlobalSetting's
 * restaurant endpoint, posts the request model with the bearer token through IRequestProvider, and
 * returns the typed reply. All three methods use POST, even though they only read data. Any
 * failure inside the provider comes back as null rather than as an exception.
 */
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Services.RequestProviders;
using SustainableRestaurants.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SustainableRestaurants.Services.RestaurantServices
{
    public class RestaurantService : IRestaurantService
    {
        IRequestProvider _requestProvider;

        public RestaurantService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        #region Public methods

        /// <summary>
        /// Posts to .../restaurant/list and returns null, not an empty list, when the request
        /// fails.
        /// </summary>
        public async Task<List<RestaurantListResponseModel>> GetRestaurantListAsync(RestaurantListModel model, string token)
        {
            var builder = new UriBuilder(GlobalSetting.Instance.RestaurantEndpoint + "/list");
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<List<RestaurantListResponseModel>, RestaurantListModel>(uri, model, token);
            return result;
        }

        /// <summary>
        /// The id is placed in the path, so id 15 gives .../api/v1/restaurant/15, while the model
        /// still travels as the POST body.
        /// </summary>
        public async Task<RestaurantDetailsResponseModel> GetRestaurantDetailsAsync(RestaurantDetailsRequestModel model, string token, long id)
        {
            var builder = new UriBuilder(string.Format(GlobalSetting.Instance.RestaurantEndpoint + "/{0}", id));
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<RestaurantDetailsResponseModel, RestaurantDetailsRequestModel>(uri, model, token);
            return result;
        }

        /// <summary>
        /// Posts to .../restaurant/search and returns the same item type as GetRestaurantListAsync,
        /// or null on failure.
        /// </summary>
        public async Task<List<RestaurantListResponseModel>> SearchRestaurantAsync(SearchRestaurantModel model, string token)
        {
            var builder = new UriBuilder(GlobalSetting.Instance.RestaurantEndpoint + "/search");
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<List<RestaurantListResponseModel>, SearchRestaurantModel>(uri, model, token);
            return result;
        }

        #endregion
    }
}
