/*
 * The rules the jobs rest on, and the harmless mistakes that their code checks for.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Plugin.FirebasePushNotification;
using Realms;
using SustainableRestaurants.Converters;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.PageModels;
using SustainableRestaurants.Pages;
using SustainableRestaurants.Pages.UserControls.PlacesSearchBar;
using SustainableRestaurants.Services.RequestProviders;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static SustainableRestaurants.Tests.AppSession;

namespace SustainableRestaurants.Tests
{
    /// <summary>
    /// The request provider returns null for unreachable hosts, unknown paths and refused tokens,
    /// and converters and stored settings keep their rules.
    /// </summary>
    public class RequestAndSettingRules
    {
        [Fact]
        public async Task FailedRequestsGiveNullNotAThrow()
        {
            var provider = new RequestProvider();
            // An unreachable address gives null from the token post.
            Assert.Null(await provider.PostAsync<UserAccessTokenModel, GetAccessTokenModel>("http://127.0.0.1:1/api/v1/oauth/token", new GetAccessTokenModel()));
            using (var session = await Start())
            {
                // An unknown path on the live session server gives null rather than a throw, as
                // does an unknown place id.
                Assert.Null(await provider.GetAsync<List<RestaurantListResponseModel>>(session.Url + "/nowhere"));
                Assert.Null(await Places.GetPlace("no-such-place", "", null));
            }

            // Port 0 lets the system pick a free port. The bound address is read from Urls after
            // StartAsync.
            var refusing = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            // Every request to this server is answered with 401 and an empty body.
            refusing.Run(context => { context.Response.StatusCode = 401; return Task.CompletedTask; });
            await refusing.StartAsync();
            try
            {
                // TokenEndpoint is read after BaseEndpoint changes, so the token post goes to the
                // refusing server.
                GlobalSetting.Instance.BaseEndpoint = refusing.Urls.First();
                var token = provider.PostAsync<UserAccessTokenModel, GetAccessTokenModel>(GlobalSetting.Instance.TokenEndpoint, new GetAccessTokenModel());
                // If the post kept retrying after a 401, the 5-second delay would win and
                // Assert.Same would fail.
                Assert.Same(token, await Task.WhenAny(token, Task.Delay(5000)));
                Assert.Null(await token);
            }
            finally
            {
                // Stopping in finally shuts the server down even when an assertion above fails.
                await refusing.StopAsync();
            }
        }

        [Fact]
        public void ConvertersShowCertificationsAndDetailRows()
        {
            var visible = new IntToVisibilityConverter();
            Assert.Equal(true, visible.Convert(2, typeof(bool), null, CultureInfo.InvariantCulture));
            Assert.Equal(false, visible.Convert(0, typeof(bool), null, CultureInfo.InvariantCulture));
            // A string "2" gives false, so the converter does not parse text into a number.
            Assert.Equal(false, visible.Convert("2", typeof(bool), null, CultureInfo.InvariantCulture));

            var rows = new GridRowToVisibilityConverter();
            // With parameter "16", true gives a row height of 20 and false gives 0.
            Assert.Equal(new GridLength(20), rows.Convert(true, typeof(GridLength), "16", CultureInfo.InvariantCulture));
            Assert.Equal(new GridLength(0), rows.Convert(false, typeof(GridLength), "16", CultureInfo.InvariantCulture));
            // Parameter "99" gives 0 even for true.
            Assert.Equal(new GridLength(0), rows.Convert(true, typeof(GridLength), "99", CultureInfo.InvariantCulture));
        }

        [Fact]
        public async Task LanguageAtStartAndMarkedUnitKeptWithoutATap()
        {
            using (var session = await Start())
            {
                Preferences.Remove(GlobalConstants.PREFERENCES_LANGUAGE_KEY);
                // With no stored language, the app takes the thread culture at launch and stores
                // "it".
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("it");
                session.Launch();
                Assert.Equal("it", Preferences.Get(GlobalConstants.PREFERENCES_LANGUAGE_KEY, ""));

                Preferences.Set(GlobalConstants.PREFERENCES_LANGUAGE_KEY, "en");
                await session.Home();
                var settings = session.Tab<SettingsPageModel>();
                Ui(() => settings.LanguageCommand.Execute(null));
                // With "en" stored, item 1 of the language list comes up already marked, so the
                // stored language drives the preselection.
                Assert.True(Ui(() => session.TopModel<LanguagesPageModel>().ListItemsSource[1].IsSelected));
                Ui(() => session.TopModel<LanguagesPageModel>().BackCommand.Execute(null));

                // The unit is stored as the string "true", and saving without touching the list
                // keeps it.
                Preferences.Set(GlobalConstants.PREFERENCES_USE_MILES, "true");
                Ui(() => settings.MetricSystemCommand.Execute(null));
                Ui(() => session.TopModel<MetricSystemPageModel>().SaveCommand.Execute(null));
                await session.Until(() => session.Top is TabRootPage, "back at the settings");
                Assert.Equal("true", Preferences.Get(GlobalConstants.PREFERENCES_USE_MILES, ""));
                // The pre-marked miles item is what Save writes back.
                Assert.Equal("Miles", settings.LblSelectedMetricSystem);
            }
        }
    }

    /// <summary>
    /// The favourites and search history stores hold one entry per id and per search text.
    /// </summary>
    public class StoreRules
    {
        [Fact]
        public async Task FavouriteStoredOncePerId()
        {
            using (var session = await Start())
            {
                // LegendPageModel is used only as an instance that exposes AddRemoveFavourite,
                // which accepts both model types used below.
                var model = Ui(() => new LegendPageModel());
                Ui(() => model.AddRemoveFavourite(new FavouriteModel { Id = 4, Name = "Ristorante La Darsena", IsInFavourites = true }));
                Ui(() => model.AddRemoveFavourite(new RestaurantListResponseModel { Id = 4, IsInFavourites = true }));
                // The second call with id 4 neither adds a row nor replaces the first call's name.
                Assert.Equal("Ristorante La Darsena", Realm.GetInstance().All<RestaurantListFavouriteModel>().Single().Name);
            }
        }

        [Fact]
        public async Task FavouritesNoLongerListedAreDropped()
        {
            using (var session = await Start())
            {
                await session.Home();
                var model = Ui(() => new LegendPageModel());
                Ui(() => model.AddRemoveFavourite(new FavouriteModel { Id = 9, IsInFavourites = true }));
                // Id 31 is stored alongside 9, but the favourites load returns only 9.
                Ui(() => model.AddRemoveFavourite(new FavouriteModel { Id = 31, IsInFavourites = true }));

                var favourites = session.Tab<FavouritesListPageModel>();
                await session.Until(() => favourites.RestaurantsItemsSource.Count == 1, "the listed favourite");
                Assert.Equal(9, favourites.RestaurantsItemsSource[0].Id);
                // Realm ends with id 9 alone, so a stored favourite that the load does not return
                // is deleted.
                Assert.Equal(new long[] { 9 }, Realm.GetInstance().All<RestaurantListFavouriteModel>().Select(f => f.Id).ToArray());
            }
        }

        [Fact]
        public async Task SearchHistoryKeepsNoDuplicates()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // The seven searches give four entries. Repeats are skipped, "oster" is kept
                // beside "osteria", "Navigli" adds nothing after "Milano Navigli", and name and
                // address join with a space.
                foreach (var (name, address) in new[] { ("osteria", ""), ("osteria", ""), ("oster", ""), ("", "Milano Navigli"), ("", "Navigli"), ("pizzeria", "Milano"), ("pizzeria", "Milano") })
                {
                    Ui(() => { home.NameSearchText = name; home.AddressSearchText = address; home.SearchCommand.Execute(null); });
                    await session.Until(() => home.IsClearHistoryVisible, "the search");
                    // Resetting the flag makes the next loop wait for its own search.
                    Ui(() => home.IsClearHistoryVisible = false);
                }
                Assert.Equal(new[] { "osteria", "oster", "Milano Navigli", "pizzeria Milano" }, Realm.GetInstance().All<SearchViewModel>().Select(s => s.SearchText).ToArray());
            }
        }
    }

    public class ListRules
    {
        [Fact]
        public async Task FiltersCoverLoadedPagesAndRefreshKeepsTheFilter()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                Ui(() => home.BtnLoadMoreRestaurantsCommand.Execute(null));
                await session.Until(() => home.RestaurantsItemsSource.Count == 30, "the second page");

                Ui(() => home.BtnFOSCommand.Execute(null));
                // Id 28 comes from the second page, so the filter covers every loaded page.
                Assert.Contains(28L, Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).ToList()));

                Ui(() => home.RefreshCommand.Execute(null));
                await session.Until(() => !home.IsRefreshing, "the refresh");
                // Refresh keeps the filter active and reloads only the first page, so 28 is gone
                // and the list's load-more button stays hidden.
                Assert.All(Ui(() => home.RestaurantsItemsSource.ToList()), r => Assert.True(r.FosCertification > 0));
                Assert.DoesNotContain(28L, Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).ToList()));
                Assert.False(home.IsBtnLoadMoreListVisible);
            }
        }

        [Fact]
        public async Task PlaceSearchReplayedFromHistoryWithItsCoordinates()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                Ui(() => home.AddressSearchText = "Gen");
                // A place chosen from suggestions is searched by its PlaceID and gives three
                // restaurants.
                Ui(() => home.AutocompleteSelectedItem = new AutocompleteModel { Name = "Genova", PlaceID = "pl-genova" });
                await session.Until(() => home.RestaurantsItemsSource.Count == 3, "the restaurants of Genova");

                Ui(() => home.NearbyCommand.Execute(null));
                await session.Until(() => home.RestaurantsItemsSource.Count == 20, "the nearby list");
                // FillSearchView rebuilds the history list from Realm; the single entry is that
                // place.
                Ui(() => home.FillSearchView());
                Ui(() => home.SearchViewSelectedItem = home.SearchViewItemsSource.Single());
                await session.Until(() => home.RestaurantsItemsSource.Count == 3, "the replayed place");
                // Replaying the entry restores the place text and reloads the same three
                // restaurants from the stored place, without a NullReferenceException.
                Assert.Equal("Genova", home.AddressSearchText);
                Assert.DoesNotContain("NullReferenceException", session.Printed);
            }
        }

        [Fact]
        public async Task EmptyPlaceTextShowsNoPlaces()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // An empty place text gives the no-places label.
                Ui(() => home.SearchCityCommand.Execute(null));
                Assert.True(home.IsLabelNoPlacesVisible);
                Ui(() => home.BtnFOSCommand.Execute(null));
                // The FOS filter over an empty list stays empty and shows the no-restaurants
                // label.
                Assert.Empty(Ui(() => home.RestaurantsItemsSource.ToList()));
                Assert.True(home.IsLabelNoRestaurantsVisible);
            }
        }
    }

    public class DetailRules
    {
        /// <summary>
        /// A bare list model with only an id and a distance opens details, and the details page
        /// loads the rest by id.
        /// </summary>
        private static async Task<RestaurantDetailPageModel> Open(AppSession session, long id)
        {
            var home = await session.Home();
            Ui(() => home.RestaurantSelectedItem = new RestaurantListResponseModel { Id = id, Distance = "1 km" });
            await session.Until(() => session.Top is RestaurantDetailPage, "the details");
            return session.TopModel<RestaurantDetailPageModel>();
        }

        [Fact]
        public async Task DescriptionInTheAppLanguageAndMissingRowsHidden()
        {
            using (var session = await Start(language: "en"))
            {
                var details = await Open(session, 7);
                // Distance comes from the selected list item, not from the details load.
                Assert.Equal("1 km", details.Distance);
                // Missing contact fields hide their rows.
                Assert.False(details.IsPhoneNumberVisible || details.IsWebsiteVisible || details.IsTripAdvVisible || details.IsDeliveryLinkVisible);
                Assert.StartsWith("Pizza", details.Description);
                Assert.Equal("sea.png", Ui(() => details.Map.Pins.Single().Icon.Id));
            }
        }

        [Fact]
        public async Task BadWebsiteAlerts()
        {
            using (var session = await Start())
            {
                var details = await Open(session, 13);
                Ui(() => details.WebsiteCommand.Execute(null));
                // A bad website gives an alert and no browser line; with the default Start the
                // alert text is Italian.
                await session.Until(() => session.Printed.Contains("[alert] ATTENZIONE: Url non piu' in linea"), "the alert");
                Assert.DoesNotContain("[browser]", session.Printed);
            }
        }

        [Fact]
        public async Task NotificationForAnUnknownRestaurantOpensNothing()
        {
            using (var session = await Start())
            {
                await session.Home();
                Ui(() => CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { { "id", "999" } }));
                Ui(() => CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { { "id", "22" } }));
                await session.Until(() => session.Top is RestaurantDetailPage, "the known restaurant");
                // An unknown id opens no page, so only one details page sits above the root,
                // giving a stack of two.
                Assert.Equal(2, Ui(() => session.Top.Navigation.NavigationStack.Count));
            }
        }
    }
}
