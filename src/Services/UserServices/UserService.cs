/*
 * Wraps the backend's token and device calls. Each method builds a URL from GlobalSetting's
 * endpoints, passes the model and bearer token to IRequestProvider, and returns the typed reply.
 * The expected order is GetAccessTokenAsync first to obtain a token, then device registration and
 * the other device calls made with that token. Because the provider catches failures, any method
 * can return null instead of throwing, so callers must check for it.
 */
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Services.RequestProviders;
using SustainableRestaurants.Utils;
using System;
using System.Threading.Tasks;

namespace SustainableRestaurants.Services.UserServices
{
    public class UserService : IUserService
    {
        IRequestProvider _requestProvider;

        public UserService(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        #region Public methods
        /// <summary>
        /// No bearer token is sent here, since this call is what obtains one.
        /// </summary>
        public async Task<UserAccessTokenModel> GetAccessTokenAsync(GetAccessTokenModel model)
        {
            var builder = new UriBuilder(GlobalSetting.Instance.TokenEndpoint);
            // UriBuilder.ToString gives an absolute URL, and for a base without a scheme it
            // assumes http.
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<UserAccessTokenModel, GetAccessTokenModel>(uri, model);
            return result;
        }

        public async Task<UserAccessTokenModel> RegisterDeviceAsync(DeviceRegisterModel model, string token)
        {
            var builder = new UriBuilder(GlobalSetting.Instance.DeviceEndpoint);
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<UserAccessTokenModel, DeviceRegisterModel>(uri, model, token);
            return result;
        }

        /// <summary>
        /// Reads the device's own record through a POST to .../device/me, with the registration
        /// model sent as the body.
        /// </summary>
        public async Task<DeviceMeResponseModel> GetDeviceMeAsync(DeviceRegisterModel model, string token)
        {
            var builder = new UriBuilder(GlobalSetting.Instance.DeviceEndpoint + "/me");
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<DeviceMeResponseModel, DeviceRegisterModel>(uri, model, token);
            return result;
        }

        /// <summary>
        /// A PUT to .../device/me/update-location, sent with the bearer token.
        /// </summary>
        public async Task<UpdateLocationResponseModel> UpdateLocationAsync(UpdateLocationModel model, string token)
        {
            var builder = new UriBuilder(GlobalSetting.Instance.DeviceEndpoint + "/me/update-location");
            var uri = builder.ToString();

            var result = await _requestProvider.PutAsync<UpdateLocationResponseModel, UpdateLocationModel>(uri, model, token);
            return result;
        }

        public async Task<UpdateDeviceInfoResponseModel> UpdateDeviceInfoAsync(UpdateDeviceInfoModel model, string token, long id)
        {
            // The id goes into the path, so id 42 gives .../api/v1/device/42.
            var builder = new UriBuilder(string.Format(GlobalSetting.Instance.DeviceEndpoint + "/{0}",id));
            var uri = builder.ToString();

            var result = await _requestProvider.PutAsync<UpdateDeviceInfoResponseModel, UpdateDeviceInfoModel>(uri, model, token);
            return result;
        }

        /// <summary>
        /// Posts to .../device/{id}/check/favourites, so id 7 gives .../device/7/check/favourites.
        /// </summary>
        public async Task<CheckFavouritesResponseModel> CheckFavouritesAsync(CheckFavouritesModel model, string token, long id)
        {
            var builder = new UriBuilder(string.Format(GlobalSetting.Instance.DeviceEndpoint + "/{0}/check/favourites",id));
            var uri = builder.ToString();

            var result = await _requestProvider.PostAsync<CheckFavouritesResponseModel, CheckFavouritesModel>(uri, model, token);
            return result;
        }
        #endregion
    }
}
