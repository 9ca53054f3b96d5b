/*
 * Base of every page model: the device session (device id, access token, device record id), the
 * stored settings, the browser, the map style and the favourites kept in Realm.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Realms;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Services.DeviceServices;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;

namespace SustainableRestaurants.PageModels.BasePageModels
{
    /// <summary>
    /// Derived page models call these helpers directly; the session helpers are async, and each
    /// resolves IUserService from FreshIOC at call time rather than through the constructor.
    /// </summary>
    public class BasePageModel : FreshBasePageModel, IDevice
    {
        /// <summary>
        /// One Realm instance per page model, opened when the object is built; the favourites
        /// helpers read and write through it, so they must run on the thread that created it.
        /// </summary>
        protected Realm realmInstance = Realm.GetInstance();

        // MARK: - DEVICE SESSION
        /// <summary>
        /// The device id is made once, as a new GUID, and kept in secure storage.
        /// </summary>
        public async Task<string> GetDeviceIdAsync()
        {
            var deviceId = await SecureStorage.GetAsync(GlobalConstants.SECURE_STORAGE_DEVICE_ID_KEY);
            // A missing or empty value counts as absent, so the first call on a device creates and
            // stores the id, and later calls return the same string.
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = Guid.NewGuid().ToString();
                await SecureStorage.SetAsync(GlobalConstants.SECURE_STORAGE_DEVICE_ID_KEY, deviceId);
            }
            return deviceId;
        }

        /// <summary>
        /// Without a stored token, a client-credentials token registers the device, and the
        /// device's own token is stored. Null when the server cannot be reached.
        /// </summary>
        public async Task<string> GetLocalAccessToken()
        {
            var token = await SecureStorage.GetAsync(GlobalConstants.SECURE_STORAGE_ACCESS_TOKEN_KEY);
            // A stored token short-circuits the whole exchange, so the server is contacted only
            // until a token has been stored.
            if (!string.IsNullOrEmpty(token))
                return token;

            var userService = FreshIOC.Container.Resolve<IUserService>();
            var clientToken = await userService.GetAccessTokenAsync(new GetAccessTokenModel
            {
                GrantType = GlobalConstants.GRANT_TYPE_CLIENT_CREDENTIALS,
                ClientId = GlobalConstants.CLIENT_CREDENTIALS_ID,
                ClientSecret = GlobalConstants.CLIENT_CREDENTIALS_SECRET
            });
            // A failed or empty client token stops here with null and stores nothing, so the next
            // call retries the full exchange.
            if (clientToken == null || string.IsNullOrEmpty(clientToken.AccessToken))
                return null;

            // The client token only authorizes the registration; it is never stored.
            var deviceToken = await userService.RegisterDeviceAsync(new DeviceRegisterModel { DeviceId = await GetDeviceIdAsync() }, clientToken.AccessToken);
            if (deviceToken == null || string.IsNullOrEmpty(deviceToken.AccessToken))
                return null;

            // Stored before returning so that later calls take the early path.
            await SecureStorage.SetAsync(GlobalConstants.SECURE_STORAGE_ACCESS_TOKEN_KEY, deviceToken.AccessToken);
            return deviceToken.AccessToken;
        }

        /// <summary>
        /// Reads the device record and keeps its id for the device update calls.
        /// </summary>
        public async Task GetDeviceMeInfo()
        {
            var userService = FreshIOC.Container.Resolve<IUserService>();
            var deviceMe = await userService.GetDeviceMeAsync(new DeviceRegisterModel { DeviceId = await GetDeviceIdAsync() }, await GetLocalAccessToken());
            // When the read fails, the previously stored id, or none, stays in place.
            if (deviceMe != null)
                Preferences.Set(GlobalConstants.PREFERENCES_MY_ID, deviceMe.Id);
        }

        public long GetUserID()
        {
            // 0 until GetDeviceMeInfo has stored an id.
            return Preferences.Get(GlobalConstants.PREFERENCES_MY_ID, 0L);
        }

        // MARK: - SETTINGS
        public string GetLanguage()
        {
            // Empty string when no language has been chosen.
            return Preferences.Get(GlobalConstants.PREFERENCES_LANGUAGE_KEY, "");
        }

        /// <summary>
        /// MetricSystemPageModel stores the unit as the text "true" or "false".
        /// </summary>
        public bool GetUseMiles()
        {
            // Any stored text other than exactly "true" counts as kilometres.
            return Preferences.Get(GlobalConstants.PREFERENCES_USE_MILES, "false") == "true";
        }

        public bool GetUseNotifications()
        {
            // Notifications count as on until they are turned off.
            return Preferences.Get(GlobalConstants.PREFERENCES_PUSH_NOTIFICATIONS_ACTIVE_KEY, true);
        }

        // MARK: - FUNCTIONS
        public Task OpenBrowser(Uri uri)
        {
            return Browser.OpenAsync(uri);
        }

        public MapStyle LoadMapStyle()
        {
            // The style comes from a resource embedded in this assembly under its full manifest
            // name; the using blocks close the reader and stream, so every call reads the resource
            // again.
            using (var stream = typeof(BasePageModel).Assembly.GetManifestResourceStream("SustainableRestaurants.Resources.MapStyle.json"))
            using (var reader = new StreamReader(stream))
            {
                return MapStyle.FromJson(reader.ReadToEnd());
            }
        }

        // MARK: - FAVOURITES
        public void AddRemoveFavourite(FavouriteModel favourite)
        {
            // Copies the favourite into a fresh object for the shared helper below; the flag
            // passed along is read as the wanted state: true adds, false removes.
            AddRemoveFavourite(favourite.IsInFavourites, new RestaurantListFavouriteModel
            {
                Address = favourite.Address,
                Distance = favourite.Distance,
                FoeCertification = favourite.FoeCertification,
                FosCertification = favourite.FosCertification,
                Id = favourite.Id,
                ImageFirst = favourite.ImageFirst,
                ImageSecond = favourite.ImageSecond,
                ImageThird = favourite.ImageThird,
                ImageFourth = favourite.ImageFourth,
                ImageFifth = favourite.ImageFifth,
                Latitude = favourite.Latitude,
                Longitude = favourite.Longitude,
                Name = favourite.Name,
                ShowDistance = favourite.ShowDistance,
                Status = favourite.Status,
                IsGold = favourite.IsGold
            });
        }

        public void AddRemoveFavourite(RestaurantListResponseModel restaurant)
        {
            // The same copy for a list row; its GoldMember becomes IsGold.
            AddRemoveFavourite(restaurant.IsInFavourites, new RestaurantListFavouriteModel
            {
                Address = restaurant.Address,
                Distance = restaurant.Distance,
                FoeCertification = restaurant.FoeCertification,
                FosCertification = restaurant.FosCertification,
                Id = restaurant.Id,
                ImageFirst = restaurant.ImageFirst,
                ImageSecond = restaurant.ImageSecond,
                ImageThird = restaurant.ImageThird,
                ImageFourth = restaurant.ImageFourth,
                ImageFifth = restaurant.ImageFifth,
                Latitude = restaurant.Latitude,
                Longitude = restaurant.Longitude,
                Name = restaurant.Name,
                ShowDistance = restaurant.ShowDistance,
                Status = restaurant.Status,
                IsGold = restaurant.GoldMember
            });
        }

        /// <summary>
        /// Stores the favourite once per Id, or removes the stored one with its Id.
        /// </summary>
        private void AddRemoveFavourite(bool isInFavourites, RestaurantListFavouriteModel favourite)
        {
            // Looked up before the write transaction and matched by Id only, so adding again keeps
            // the stored copy with its older fields as is.
            var stored = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == favourite.Id).FirstOrDefault();
            realmInstance.Write(() =>
            {
                // Adding when already stored, or removing when absent, does nothing, so repeated
                // taps create no duplicates; e.g. Id 7 stored and flag true: the transaction opens
                // and commits with no change.
                if (isInFavourites && stored == null)
                    realmInstance.Add(favourite);
                else if (!isInFavourites && stored != null)
                    realmInstance.Remove(stored);
            });
        }
    }
}
