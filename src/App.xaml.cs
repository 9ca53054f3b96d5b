/*
 * Sets up the application at launch. The constructor loads the XAML resources, registers services
 * in the FreshMvvm container and then builds the root navigation page. Building that page first
 * applies the saved or device language to the default thread cultures and then chooses the
 * tutorial or the tabbed root. OnStart starts App Center crash and analytics reporting and
 * attaches push notification handlers.
 */
using System;
using System.Globalization;

using Xamarin.Essentials;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

using Xamarin.Forms;
using FreshMvvm;

using Plugin.FirebasePushNotification;

using SustainableRestaurants.PageModels;
using SustainableRestaurants.Services.RestaurantServices;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Services.RequestProviders;
using SustainableRestaurants.Models;
using SustainableRestaurants.Utils;
using System.Collections.Generic;

namespace SustainableRestaurants
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Registration has to come before InitPage, so that page models resolved there can be
            // given these services by the container.
            RegisterDependencies();

            MainPage = InitPage();
        }

        // MARK: - FUNCTIONS
        private void RegisterDependencies()
        {
            FreshIOC.Container.Register<IRequestProvider, RequestProvider>();

            FreshIOC.Container.Register<IUserService, UserService>();
            FreshIOC.Container.Register<IRestaurantService, RestaurantService>();
        }

        private FreshNavigationContainer InitPage()
        {
            // next code is to force local culture, doesn't make sense, but if app is in english, when decimal pont is 
            // Italian, the coordinates are read incorrectly --> map crash --> red screen of death in Xamarin
            SetAppLanguage();

            // The flag defaults to true, so the tutorial is shown on first launch and until
            // something stores false under this key.
            if (Preferences.Get(GlobalConstants.TUTORIAL_PREFERENCES, true))
                return new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<TutorialPageModel>(), "Main");
            else
                return new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<TabRootPageModel>());
        }

        // MARK: - OVERRIDES
        protected override void OnStart()
        {
            // One string carries a key for each platform, and App Center turns on only the
            // Analytics and Crashes services listed here.
            AppCenter.Start("ios={ios-app-secret};android={android-app-secret};", typeof(Analytics), typeof(Crashes));

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }
            };
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }

        private void SetAppLanguage()
        {
            // An empty default means no language has been saved yet, so control falls to the
            // device-culture branch below.
            string language = Preferences.Get(GlobalConstants.PREFERENCES_LANGUAGE_KEY, "");

            if (language == GlobalConstants.PREFERENCES_LANGUAGE_KEY_ENG)
            {
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en");
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");
            }
            else if (language == GlobalConstants.PREFERENCES_LANGUAGE_KEY_ITA)
            {
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("it");
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("it");
            }
            else
            {
                // No culture is assigned here, because the current culture already matches. The
                // match is only saved for the next launch: a device in "it-IT" stores the Italian
                // key, and later launches set "it" explicitly. Any other device language stores
                // nothing, so this check runs again on every start.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLowerInvariant() == "it")
                {
                    Preferences.Remove(GlobalConstants.PREFERENCES_LANGUAGE_KEY);
                    Preferences.Set(GlobalConstants.PREFERENCES_LANGUAGE_KEY, GlobalConstants.PREFERENCES_LANGUAGE_KEY_ITA);
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLowerInvariant() == "en")
                {
                    Preferences.Remove(GlobalConstants.PREFERENCES_LANGUAGE_KEY);
                    Preferences.Set(GlobalConstants.PREFERENCES_LANGUAGE_KEY, GlobalConstants.PREFERENCES_LANGUAGE_KEY_ENG);
                }
            }
        }
    }
}
