/*
 * Holds the app-wide values that other classes look up by name: the environment selector, OAuth
 * credentials and grant types, colours, map API keys, preference and secure-storage keys,
 * MessagingCenter tags and request type names. GlobalSetting reads AMBIENTE to pick the backend
 * host, and RequestProvider uses the password grant credentials and storage keys when it renews a
 * token. A preference key or message tag only works when the same string is used for both writing
 * and reading.
 */
namespace SustainableRestaurants.Utils
{
    public class GlobalConstants
    {
        /// <summary>
        /// Static rather than const, but GlobalSetting reads it only once, when its single instance
        /// is created, so changing it after that first use leaves the endpoints as they were.
        /// </summary>
        public static EAmbiente AMBIENTE = EAmbiente.Prod;
        public const string MAIN_CONTAINER = "MainContainer";//Never use it as TAG for changing pages with MessagingCenter

        public const string CLIENT_CREDENTIALS_ID = "<CLIENT_CREDENTIALS_ID>";
        public const string CLIENT_CREDENTIALS_SECRET = "<CLIENT_CREDENTIALS_SECRET>";
        public const string CLIENT_ID = "<CLIENT_ID>";
        public const string CLIENT_SECRET = "<CLIENT_SECRET>";
        public const string GRANT_TYPE_CLIENT_CREDENTIALS = "client_credentials";
        public const string GRANT_TYPE_PASSWORD = "password";

        //Color
        public const string TAB_BAR_RED_COLOR = "#e51b13";
        public const string GLOBAL_GRAY_COLOR = "#A9A7A7";
        public const string GLOBAL_BACKGROUND_COLOR = "#F3F3F3";

        //Google Maps Android API Key
        public const string GOOGLE_MAPS_ANDROID_API_KEY = "<GOOGLE_MAPS_ANDROID_API_KEY>";
        //Google Maps iOS API Key
        public static string GOOGLE_MAPS_IOS_API_KEY = "<GOOGLE_MAPS_IOS_API_KEY>";
        //Google Places API Key
        public const string GOOGLE_PLACES_API_KEY = "<GOOGLE_PLACES_API_KEY>";

        //User Preferences
        public const string TUTORIAL_PREFERENCES = "showTutorial";
        /// <summary>
        /// The two values below are culture names, "en" and "it", which is the form CultureInfo
        /// accepts.
        /// </summary>
        public const string PREFERENCES_LANGUAGE_KEY = "language";
        public const string PREFERENCES_LANGUAGE_KEY_ENG = "en";
        public const string PREFERENCES_LANGUAGE_KEY_ITA = "it";
        public const string PREFERENCES_CLOSE_FRAME_KEY = "closeFrame";
        public const string PREFERENCES_PUSH_NOTIFICATIONS_ACTIVE_KEY = "isPushActive";
        public const string PREFERENCES_MY_ID = "myId";
        public const string PREFERENCES_USE_MILES = "useMiles";

        //MessagingCenter Tag
        public const string MESSAGE_SEARCH_RESTAURANT = "SearchRestaurant";
        /// <summary>
        /// MessagingCenter delivers a message only to subscribers that use the same tag string as
        /// the sender.
        /// </summary>
        public const string MESSAGE_LANGUAGE_SELECTED = "LanguageSelected";
        public const string MESSAGE_ADD_REMOVE_FAVOURITES = "MessFavourites";
        public const string MESSAGE_METRIC_SYSTEM_SELECTED = "MetricSystemSelected";
        public const string MESSAGE_FILTER_TAPPED = "FilterTapped";
        public const string MESSAGE_SEARCH_CITY = "SearchCity";

        public const string URI_FOS = "https://sustainability.example/";

        // Secure Storage Keys
        public const string SECURE_STORAGE_ACCESS_TOKEN_KEY = "oauth_token";
        /// <summary>
        /// Secure-storage key name; RefreshToken writes the renewed access token under the
        /// oauth_token key above.
        /// </summary>
        public const string SECURE_STORAGE_DEVICE_ID_KEY = "device_id";

        //Request Types
        public const string REQUEST_TYPE_LIST = "list";
        /// <summary>
        /// Possible request types for restaurant lookups, one for the list view and one for the map
        /// view.
        /// </summary>
        public const string REQUEST_TYPE_MAP = "map";
    }
}
