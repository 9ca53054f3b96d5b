/*
 * Singleton that derives the backend request URLs from the environment chosen in
 * GlobalConstants.AMBIENTE. Setting BaseEndpoint rebuilds the token, device and restaurant
 * endpoints, which the user and restaurant services and RequestProvider's token renewal read
 * through Instance.
 */
namespace SustainableRestaurants.Utils
{
    public class GlobalSetting
    {
        /// <summary>
        /// Created when the class is first used, so AMBIENTE must already hold its final value by
        /// then.
        /// </summary>
        private static readonly GlobalSetting _instance = new GlobalSetting();

        public static GlobalSetting Instance { get => _instance; }

        public GlobalSetting()
        {
            // Every environment except Prod maps to the same development host, and only the Prod
            // value includes a scheme.
            switch (GlobalConstants.AMBIENTE)
            {
                case EAmbiente.Sviluppo:
                    BaseEndpoint = "api.devserver.example";
                    break;
                case EAmbiente.DemoSvil:
                    BaseEndpoint = "api.devserver.example";
                    break;
                case EAmbiente.QA:
                    BaseEndpoint = "api.devserver.example";
                    break;
                case EAmbiente.Prod:

                    BaseEndpoint = "https://api.restaurantsbackend.example";
                    break;
                default:
                    BaseEndpoint = "api.devserver.example";
                    break;
            }
        }

        private string _baseEndpoint;
        public string BaseEndpoint
        {
            get
            {
                return _baseEndpoint;
            }
            set
            {
                _baseEndpoint = value;
                // Keeps the derived endpoints in step with the base, so a later change of
                // BaseEndpoint updates all three URLs.
                UpdateEndpoint(_baseEndpoint);
            }
        }

        /// <summary>
        /// These have public setters, but the next assignment to BaseEndpoint overwrites them.
        /// </summary>
        public string TokenEndpoint { get; set; }
        public string DeviceEndpoint { get; set; }
        public string RestaurantEndpoint { get; set; }


        private void UpdateEndpoint(string baseEndpoint)
        {
            // For a base "X" this gives "X/api/v1/oauth/token", "X/api/v1/device" and
            // "X/api/v1/restaurant".
            TokenEndpoint = string.Format("{0}/api/v1/oauth/token", baseEndpoint);
            DeviceEndpoint = string.Format("{0}/api/v1/device", baseEndpoint);
            RestaurantEndpoint = string.Format("{0}/api/v1/restaurant", baseEndpoint);
        }
    }
}
