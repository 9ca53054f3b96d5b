/*
 * Sets up the app's tabbed root page: it hides the navigation bar, turns on the iOS safe area and
 * resolves four page models into tab pages through FreshMvvm. It also attaches a handler to
 * RefreshHomePage that reloads the restaurant list at the page model's own stored coordinates.
 */
using System;
using FreshMvvm;
using SustainableRestaurants.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using iOsPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace SustainableRestaurants.Pages
{
    public partial class TabRootPage : TabbedPage
    {
        /// <summary>
        /// The constructor adds an async handler, so invoking this returns before the reload
        /// finishes.
        /// </summary>
        public Action RefreshHomePage { get; set; }

        /// <summary>
        /// Starts at construction time and changes only after a reload completes without throwing.
        /// </summary>
        DateTime lastRefresh = DateTime.Now;

        public TabRootPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            iOsPage.SetUseSafeArea(On<iOS>(), true);

            Page restaurantListPage = FreshPageModelResolver.ResolvePageModel<RestaurantListPageModel>();
            Page aboutUsPage = FreshPageModelResolver.ResolvePageModel<AboutUsPageModel>();
            Page favouritesListPage = FreshPageModelResolver.ResolvePageModel<FavouritesListPageModel>();
            Page settingsPage = FreshPageModelResolver.ResolvePageModel<SettingsPageModel>();

            // Tabs appear in the order they are added.
            Children.Add(restaurantListPage);
            Children.Add(aboutUsPage);
            Children.Add(favouritesListPage);
            Children.Add(settingsPage);

            RefreshHomePage += async delegate
            {
                if (restaurantListPage != null)
                {
                    // If the binding context is not a RestaurantListPageModel, no reload happens.
                    if (restaurantListPage.BindingContext is RestaurantListPageModel viewModel)
                    {
                        try
                        {
                            await viewModel.LoadBasedOnPosition(viewModel.MyLatitude, viewModel.MyLongitude);
                            // If the load throws, this line is skipped and lastRefresh keeps its
                            // earlier value.
                            lastRefresh = DateTime.Now;
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }
            };
        }
    }
}
