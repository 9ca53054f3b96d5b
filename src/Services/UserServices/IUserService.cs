/*
 * Declares device and user account calls. Only GetAccessTokenAsync takes no token argument, and it
 * and RegisterDeviceAsync both return an access-token model; registering and fetching the device
 * share one request model.
 */
using SustainableRestaurants.Models.RemoteModels;
using System.Threading.Tasks;

namespace SustainableRestaurants.Services.UserServices
{
    public interface IUserService
    {
        Task<UserAccessTokenModel> GetAccessTokenAsync(GetAccessTokenModel model);
        Task<UserAccessTokenModel> RegisterDeviceAsync(DeviceRegisterModel model, string token);
        Task<DeviceMeResponseModel> GetDeviceMeAsync(DeviceRegisterModel model, string token);
        Task<UpdateLocationResponseModel> UpdateLocationAsync(UpdateLocationModel model, string token);
        /// <summary>
        /// Device info updates and favourite checks also need a numeric id alongside the model.
        /// </summary>
        Task<UpdateDeviceInfoResponseModel> UpdateDeviceInfoAsync(UpdateDeviceInfoModel model, string token, long id);
        Task<CheckFavouritesResponseModel> CheckFavouritesAsync(CheckFavouritesModel model, string token, long id);
    }
}
