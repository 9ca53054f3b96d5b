/*
 * One test a job of the app, driven through App as a user's taps drive it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Realms;
using Rg.Plugins.Popup.Services;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.PageModels;
using SustainableRestaurants.Pages;
using SustainableRestaurants.Pages.PopupPages;
using SustainableRestaurants.Pages.UserControls;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xunit;
using static SustainableRestaurants.Tests.AppSession;

namespace SustainableRestaurants.Tests
{
    /// <summary>
    /// Each test opens its own session with Start inside a using block, so the session is disposed
    /// when the block ends. Page models are touched only through Ui. Results are read back from the
    /// page models, Preferences, SecureStorage, Realm, the session's server record and the
    /// session's Printed output.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public async Task FirstStartShowsTutorialAndContinueOpensTabs()
        {
            // The tutorial flag makes the app open on TutorialPage rather than on the tabs.
            using (var session = await Start(tutorial: true))
            {
                var tutorial = Assert.IsType<TutorialPage>(session.Top);
                // Four children means index 3 below is the last tutorial page, the one that
                // carries the continue command.
                Assert.Equal(4, Ui(() => tutorial.Children.Count));

                // The continue command is reached through the last child's BindingContext, so that
                // child must keep a Tutorial4PageModel or the cast throws.
                Ui(() => ((Tutorial4PageModel)tutorial.Children[3].BindingContext).ContinueCommand.Execute(null));

                Assert.IsType<TabRootPage>(session.Top);
                // The array comparison checks tab order as well as tab types, so reordering the
                // tabs fails here.
                Assert.Equal(new[] { typeof(RestaurantListPage), typeof(AboutUsPage), typeof(FavouritesListPage), typeof(SettingsPage) }, Ui(() => session.Tabs.Children.Select(p => p.GetType()).ToArray()));
                // Launch runs again on the same session, so whatever the continue step stored is
                // still in place. The next assertion shows that a later launch goes straight to
                // the tabs instead of the tutorial.
                session.Launch();
                Assert.IsType<TabRootPage>(session.Top);
            }
        }

        [Fact]
        public async Task LanguageSavedSentAndSwitched()
        {
            // The session starts in Italian. Item 1 of the language list is then saved, and the
            // assertions below show that item is "en".
            using (var session = await Start(language: "it"))
            {
                var home = await session.Home();
                // The exact type comparison skips controls whose type only derives from SearchBar,
                // so the plain name bar is found. It is captured before the switch to show that
                // controls already built take the new language.
                var nameBar = Find<SearchBar>(home.CurrentPage, b => b.GetType() == typeof(SearchBar));
                var settings = session.Tab<SettingsPageModel>();
                Assert.Equal("IMPOSTAZIONI", Ui(() => settings.CurrentPage.Title));

                Ui(() => settings.LanguageCommand.Execute(null));
                var languages = Assert.IsType<LanguagesPageModel>(Ui(() => session.Top.BindingContext));
                Ui(() => languages.ListSelectedItem = languages.ListItemsSource[1]);
                Ui(() => languages.SaveCommand.Execute(null));

                // Saving returns to the tabs asynchronously, so the test waits instead of checking
                // at once.
                await session.Until(() => session.Top is TabRootPage, "back at the tabs");
                Assert.Equal("en", Preferences.Get(GlobalConstants.PREFERENCES_LANGUAGE_KEY, ""));
                // The choice is sent to the server's device record as well as stored locally.
                Assert.Equal("en", (string)(await session.ServerDevice())["language"]);
                Assert.Equal("SETTINGS", Ui(() => settings.CurrentPage.Title));
                Assert.Equal("ENTER THE RESTAURANT NAME", Ui(() => nameBar.Placeholder));
            }
        }

        [Fact]
        public async Task DeviceSessionRegistersAndRenewsAStaleToken()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                var device = await session.ServerDevice();
                // The device id kept in Preferences must equal the id of the server's device
                // record.
                Assert.Equal((long)device["id"], Preferences.Get(GlobalConstants.PREFERENCES_MY_ID, 0L));

                // A token value that the assertion below requires to be replaced is written over
                // the stored one before the refresh.
                await SecureStorage.SetAsync(GlobalConstants.SECURE_STORAGE_ACCESS_TOKEN_KEY, "stale");
                Ui(() => home.RefreshCommand.Execute(null));

                // The refresh must still bring a full first page of 20 rows. IsRefreshing alone
                // could turn false on a failed load, so the count is also required.
                await session.Until(() => !home.IsRefreshing && home.RestaurantsItemsSource.Count == 20, "the list after renewal");
                // The stored token differs afterwards, so the stale token was renewed rather than
                // reused.
                Assert.NotEqual("stale", await SecureStorage.GetAsync(GlobalConstants.SECURE_STORAGE_ACCESS_TOKEN_KEY));
            }
        }

        [Fact]
        public async Task HomeListsNearbyRestaurantsAndSendsLocation()
        {
            using (var session = await Start())
            {
                var home = await session.Home();

                // The first row is the nearest restaurant. Its distance is shown as text with the
                // unit, here "0.2 km".
                var first = Ui(() => home.RestaurantsItemsSource[0]);
                Assert.Equal("Osteria del Duomo", first.Name);
                Assert.True(first.ShowDistance);
                Assert.Equal("0.2 km", first.Distance);
                // 20 rows is the size of a first page in these tests.
                Assert.Equal(20, Ui(() => home.RestaurantsItemsSource.Count));
                Assert.False(home.IsLabelNoRestaurantsVisible);
                // The latitude is compared as the text "45.4642", so the location reached the
                // server's device record as a formatted string.
                Assert.Equal("45.4642", (string)(await session.ServerDevice())["last_location"]["latitude"]);
            }
        }

        [Fact]
        public async Task RefreshAndLoadMore()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // The private paging counter is read by reflection, so renaming the field "page"
                // makes GetField return null and breaks this test.
                var page = typeof(RestaurantListPageModel).GetField("page", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                // Port 1 on the loopback address gives a failing request, so the load-more call
                // below fails.
                GlobalSetting.Instance.BaseEndpoint = "http://127.0.0.1:1";
                Ui(() => home.BtnLoadMoreRestaurantsCommand.Execute(null));
                // After the failure the counter is 1 again, so a failed page load leaves the
                // counter where it was before the call.
                await session.Until(() => (int)page.GetValue(home) == 1, "the failed page given back");
                // Restoring the session's own server URL lets the next load succeed.
                GlobalSetting.Instance.BaseEndpoint = session.Url;
                Ui(() => home.BtnLoadMoreRestaurantsCommand.Execute(null));
                // The second page adds 10 rows (30 − 20), after which the list's load-more button
                // is hidden.
                await session.Until(() => home.RestaurantsItemsSource.Count == 30, "the second page");
                Assert.False(home.IsBtnLoadMoreListVisible);

                Ui(() => home.RefreshCommand.Execute(null));
                await session.Until(() => !home.IsRefreshing, "the refresh");
                // Refresh starts over from the first page, so the count drops back to 20.
                Assert.Equal(20, Ui(() => home.RestaurantsItemsSource.Count));
            }
        }

        [Fact]
        public async Task CertificationFilters()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // The ToList snapshot keeps the unfiltered rows, because each filter changes the
                // same RestaurantsItemsSource.
                var all = Ui(() => home.RestaurantsItemsSource.ToList());

                Ui(() => home.BtnFOSCommand.Execute(null));
                // The expected ids come from the snapshot in its original order, and Assert.Equal
                // on sequences compares order. So a filter keeps the loaded rows' order and
                // fetches nothing new.
                Assert.Equal(all.Where(r => r.FosCertification > 0).Select(r => r.Id), Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).ToList()));
                // The button image of the active filter changes to seaOriginal.png.
                Assert.Equal("seaOriginal.png", home.BtnFOSImage);

                Ui(() => home.BtnFOECommand.Execute(null));
                Assert.Equal(all.Where(r => r.FoeCertification > 0).Select(r => r.Id), Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).ToList()));

                Ui(() => home.BtnGoldCommand.Execute(null));
                Assert.Equal(all.Where(r => r.GoldMember).Select(r => r.Id), Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).ToList()));

                Ui(() => home.BtnAllCommand.Execute(null));
                // The All button restores every loaded row in its first order.
                Assert.Equal(all.Select(r => r.Id), Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).ToList()));
            }
        }

        [Fact]
        public async Task SearchByNameIsSavedInHistory()
        {
            using (var session = await Start())
            {
                var home = await session.Home();

                Ui(() => home.NameSearchText = "osteria");
                Ui(() => home.SearchCommand.Execute(null));

                // Eight results are expected. Each contains "Osteria", so the lower-case input
                // also matches capitalised names.
                await session.Until(() => home.RestaurantsItemsSource.Count == 8, "the osterie");
                Assert.All(Ui(() => home.RestaurantsItemsSource.ToList()), r => Assert.Contains("Osteria", r.Name));
                // Realm holds exactly one history entry, the text as typed.
                Assert.Equal(new[] { "osteria" }, Realm.GetInstance().All<SearchViewModel>().Select(s => s.SearchText).ToArray());
            }
        }

        [Fact]
        public async Task SearchByPlaceSuggestsAndLoadsAround()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                var page = home.CurrentPage;
                // The fully qualified name reaches the PlacesBar control inside the page.
                var placesBar = Find<SustainableRestaurants.Pages.UserControls.PlacesSearchBar.PlacesBar>(page);

                // Setting the bar's text is enough to bring up suggestions; no search command is
                // run.
                Ui(() => placesBar.Text = "Tor");
                await session.Until(() => home.IsAutocompleteViewVisible, "the suggestions");
                Assert.Equal(new[] { "Torino" }, Ui(() => home.AutocompleteItemsSource.Select(a => a.Name).ToArray()));

                Ui(() => home.AutocompleteSelectedItem = home.AutocompleteItemsSource[0]);
                // Selecting the single suggestion loads the four restaurants of that place and
                // hides the suggestion view.
                await session.Until(() => home.RestaurantsItemsSource.Count == 4, "the restaurants of Torino");
                Assert.Equal("Ristorante Mole", Ui(() => home.RestaurantsItemsSource[0].Name));
                Assert.False(home.IsAutocompleteViewVisible);

                Ui(() => home.GeolocateTappedCommand.Execute(null));
                // The latitude is compared exactly, so the camera must be centred on the user's
                // stored position, not near it.
                await session.Until(() => home.Map.VisibleRegion.Center.Latitude == 45.4642, "the camera on the user");
                // Moving the camera by hand sets the region that the load-here command searches
                // around.
                Ui(() => home.Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(45.4642, 9.19), Distance.FromMeters(1000))));
                Ui(() => home.BtnLoadMoreCommand.Execute(null));
                await session.Until(() => home.RestaurantsItemsSource.Count == 20, "the restaurants around the camera");
                Ui(() => home.BtnLoadMoreRestaurantsCommand.Execute(null));
                await session.Until(() => home.RestaurantsItemsSource.Count == 30, "the next page");
                // Thirty distinct ids show that the next page of a camera search does not repeat
                // rows from the first page.
                Assert.Equal(30, Ui(() => home.RestaurantsItemsSource.Select(r => r.Id).Distinct().Count()));

                // A two-letter place text gives the no-places label and an empty list. The
                // assertions follow without waiting, so the command settles this without a
                // request.
                Ui(() => home.AddressSearchText = "To");
                Ui(() => home.SearchCityCommand.Execute(null));
                Assert.True(home.IsLabelNoPlacesVisible);
                Assert.Empty(Ui(() => home.RestaurantsItemsSource.ToList()));
            }
        }

        [Fact]
        public async Task SearchHistoryReplayedClearedAndNearby()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // The exact type comparison picks the name bar, not a control whose type only
                // derives from SearchBar.
                var nameBar = Find<SearchBar>(home.CurrentPage, b => b.GetType() == typeof(SearchBar));
                Ui(() => home.NameSearchText = "pizzeria");
                Ui(() => home.SearchCommand.Execute(null));
                await session.Until(() => home.RestaurantsItemsSource.Count == 8, "the pizzerie");

                // Focusing the name bar opens the history view with the one saved search.
                Focus(nameBar);
                Assert.True(home.IsSearchViewVisible);
                Assert.Equal(new[] { "pizzeria" }, Ui(() => home.SearchViewItemsSource.Select(s => s.SearchText).ToArray()));

                // Nearby closes the history view and reloads the first page around the user.
                Ui(() => home.NearbyCommand.Execute(null));
                await session.Until(() => home.RestaurantsItemsSource.Count == 20, "the nearby list");
                Assert.False(home.IsSearchViewVisible);

                // Selecting a history entry runs that search again and puts its text back into the
                // name field.
                Ui(() => home.SearchViewSelectedItem = home.SearchViewItemsSource[0]);
                await session.Until(() => home.RestaurantsItemsSource.Count == 8, "the replayed search");
                Assert.Equal("pizzeria", home.NameSearchText);

                // Clearing the history empties both the view's list and the Realm store.
                Ui(() => home.ClearHistoryCommand.Execute(null));
                Assert.Empty(Ui(() => home.SearchViewItemsSource.ToList()));
                Assert.Empty(Realm.GetInstance().All<SearchViewModel>());
            }
        }

        [Fact]
        public async Task MapViewPinsCardsCameraAndLoadHere()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // Switching to the map view builds one carousel card per row. The toggle icon
                // becomes list.png, the way back to the list.
                Ui(() => home.IconMapCommand.Execute(null));
                await session.Until(() => home.CarouselViewSource != null && home.CarouselViewSource.Count == 20, "the cards");
                Assert.Equal("list.png", home.IconMapListSource);
                var rows = Ui(() => home.RestaurantsItemsSource.ToList());
                var pins = Ui(() => home.Map.Pins.ToList());
                // Each pin's Tag holds the restaurant id as a long, and pins come in row order, so
                // a row index is also a pin index.
                Assert.Equal(rows.Select(r => r.Id), pins.Select(p => (long)p.Tag));
                // Ids 3, 2 and 18 cover three different pin icons chosen per restaurant.
                Assert.Equal("goldpin.png", pins.Single(p => (long)p.Tag == 3).Icon.Id);
                Assert.Equal("earth.png", pins.Single(p => (long)p.Tag == 2).Icon.Id);
                Assert.Equal("sea.png", pins.Single(p => (long)p.Tag == 18).Icon.Id);

                var brera = rows.FindIndex(r => r.Id == 3);
                // Selecting a pin moves the carousel to the same index and swaps that pin to the
                // large icon.
                Ui(() => home.Map.SelectedPin = pins[brera]);
                Assert.Equal(brera, Ui(() => home.MapCarouselView.SelectedIndex));
                Assert.Equal("goldBig.png", pins[brera].Icon.Id);

                var verde = rows.FindIndex(r => r.Id == 2);
                // The swipe command runs before the index change, as a user's swipe would. The
                // camera then centres on that restaurant's pin, and its icon grows.
                Ui(() => { home.MapCarouselView.ItemSwipedCommand.Execute(null); home.MapCarouselView.SelectedIndex = verde; });
                Assert.Equal(pins[verde].Position, Ui(() => home.Map.VisibleRegion.Center));
                Assert.Equal("earthBig.png", pins[verde].Icon.Id);

                Ui(() => home.GeolocateTappedCommand.Execute(null));
                await session.Until(() => home.Map.VisibleRegion.Center.Latitude == 45.4642, "the camera on the user");
                // Moving the camera away from the user makes the load-here button visible.
                Ui(() => home.Map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(45.0703, 7.6869), Distance.FromMeters(1000))));
                Assert.True(home.IsBtnLoadMoreVisible);
                Ui(() => home.BtnLoadMoreCommand.Execute(null));
                // The first row is checked by name because the count alone can match before the
                // new search has replaced the old rows.
                await session.Until(() => home.RestaurantsItemsSource.Count > 0 && home.RestaurantsItemsSource[0].Name == "Ristorante Mole", "the restaurants around the camera");

                // The carousel source holds RestaurantView cards, so the cast fails if the card
                // type changes.
                var card = (RestaurantView)Ui(() => home.CarouselViewSource[0]);
                Ui(() => card.AddToFavourites_Tapped(null, EventArgs.Empty));
                // The favourite is stored under the card's restaurant id, 27.
                Assert.Equal(new long[] { 27 }, Realm.GetInstance().All<RestaurantListFavouriteModel>().Select(f => f.Id).ToArray());
                // Tapping the card opens details, and those details report the favourite just
                // stored.
                Ui(() => ((TapGestureRecognizer)card.GestureRecognizers[0]).SendTapped(card));
                await session.Until(() => session.Top is RestaurantDetailPage, "the card's details");
                Assert.True(session.TopModel<RestaurantDetailPageModel>().IsInFavourites);
            }
        }

        [Fact]
        public async Task RestaurantDetailsFieldsLinksAndBack()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // Selecting a list row opens the details of that restaurant, here id 3.
                Ui(() => home.RestaurantSelectedItem = home.RestaurantsItemsSource.First(r => r.Id == 3));
                await session.Until(() => session.Top is RestaurantDetailPage, "the details");
                var details = session.TopModel<RestaurantDetailPageModel>();

                Assert.Equal("Pizzeria Brera", details.Name);
                Assert.Equal("Pizza con farine bio e acciughe del Mar Ligure.", details.Description);
                // The detail carousel holds five images for this restaurant, and its one map pin
                // sits at the restaurant's coordinates.
                Assert.Equal(5, details.CarouselViewSource.Count);
                Assert.Equal(new Position(45.4719, 9.1878), Ui(() => details.Map.Pins.Single().Position));
                // All five link commands run in one call. Each leaves a tagged line in Printed,
                // such as a device, dialer or browser line.
                Ui(() =>
                {
                    details.NavigateCommand.Execute(null);
                    details.PhoneNumberCommand.Execute(null);
                    details.WebsiteCommand.Execute(null);
                    details.TripadvisorCommand.Execute(null);
                    details.DeliveryLinkCommand.Execute(null);
                });
                // The wait is on the last command's line. The test relies on the earlier lines
                // being present by then.
                await session.Until(() => session.Printed.Contains("[browser] https://delivery.example/"), "the delivery link");
                // The navigate command builds a map search query from the restaurant's latitude
                // and longitude, joined by a comma.
                Assert.Contains("[device] open https://www.google.com/maps/search/?api=1&query=45.4719,9.1878", session.Printed);
                Assert.Contains("[dialer] +39 02 5550103", session.Printed);
                Assert.Contains("[browser] https://pizzeria-brera.example", session.Printed);

                // Back leaves the details and returns to the tab root.
                Ui(() => details.BackCommand.Execute(null));
                await session.Until(() => session.Top is TabRootPage, "back at the list");
            }
        }

        [Fact]
        public async Task FavouritesAddedListedAndRemoved()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                var row = Ui(() => home.RestaurantsItemsSource.First(r => r.Id == 9));
                // The cell is never placed on a page. Only its BindingContext, the row, decides
                // which restaurant is stored.
                Ui(() => new RestaurantViewCell { BindingContext = row }.AddToFavourites_Tapped(null, EventArgs.Empty));
                Assert.Equal(new long[] { 9 }, Realm.GetInstance().All<RestaurantListFavouriteModel>().Select(f => f.Id).ToArray());

                var favourites = session.Tab<FavouritesListPageModel>();
                // The favourites tab picks up the stored favourite without a tap on its own.
                await session.Until(() => favourites.RestaurantsItemsSource.Count == 1, "the favourite");
                Assert.True(favourites.IsListVisible);

                Ui(() => favourites.RestaurantSelectedItem = favourites.RestaurantsItemsSource[0]);
                await session.Until(() => session.Top is RestaurantDetailPage, "the details");
                var details = session.TopModel<RestaurantDetailPageModel>();
                Assert.True(details.IsInFavourites);
                // With IsInFavourites true, the same command removes the favourite, leaving Realm
                // empty.
                Ui(() => details.AddToFavouritesCommand.Execute(null));
                Assert.Empty(Realm.GetInstance().All<RestaurantListFavouriteModel>());

                Ui(() => details.BackCommand.Execute(null));
                // Returning to the tabs shows the empty-favourites label.
                await session.Until(() => favourites.IsLblFavouritesVisible, "the empty label");
            }
        }

        [Fact]
        public async Task AboutLegendAndCertificationSites()
        {
            using (var session = await Start())
            {
                await session.Home();
                var about = session.Tab<AboutUsPageModel>();

                Ui(() => about.LegendCommand.Execute(null));
                // The legend opens as its own page and its back command returns to the tabs.
                await session.Until(() => session.Top is LegendPage, "the legend");
                Ui(() => session.TopModel<LegendPageModel>().BackCommand.Execute(null));
                await session.Until(() => session.Top is TabRootPage, "back at the tabs");

                Ui(() => { about.FosLinkCommand.Execute(null); about.FoeLinkCommand.Execute(null); });
                // Waiting on the second link's line, then checking the first, covers both link
                // commands.
                await session.Until(() => session.Printed.Contains("[browser] https://www.earth-certification.example"), "the sites");
                Assert.Contains("[browser] https://sea-certification.example", session.Printed);
            }
        }

        [Fact]
        public async Task SettingsUnitSwitchAndLinks()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                var settings = session.Tab<SettingsPageModel>();
                // Km is the unit shown when none has been chosen.
                Assert.Equal("Km", settings.LblSelectedMetricSystem);

                Ui(() => settings.MetricSystemCommand.Execute(null));
                var unit = Assert.IsType<MetricSystemPageModel>(Ui(() => session.Top.BindingContext));
                // Item 1 of the unit list is miles, as the label and the server flag below show.
                Ui(() => unit.ListSelectedItem = unit.ListItemsSource[1]);
                Ui(() => unit.SaveCommand.Execute(null));
                await session.Until(() => session.Top is TabRootPage, "back at the settings");
                Assert.Equal("Miles", settings.LblSelectedMetricSystem);
                // The unit choice is also sent to the server's device record as a boolean.
                Assert.True((bool)(await session.ServerDevice())["miles"]);

                Ui(() => settings.IsSwitchToggled = false);
                // Get defaults to true, so the wait ends only once false has been stored.
                await session.Until(() => !Preferences.Get(GlobalConstants.PREFERENCES_PUSH_NOTIFICATIONS_ACTIVE_KEY, true), "the stored switch");
                Assert.False((bool)(await session.ServerDevice())["notification"]);

                // Each command leaves a line in Printed. The wait is on the last command's line,
                // then the rest are checked.
                Ui(() =>
                {
                    settings.SendEmailFOSCommand.Execute(null);
                    settings.SendEmailFOECommand.Execute(null);
                    settings.OpenBrowserFOSCommand.Execute(null);
                    settings.OpenBrowserFOECommand.Execute(null);
                    settings.ShareCommand.Execute(null);
                    settings.EvaluateCommand.Execute(null);
                    settings.PrivacyPolicyCommand.Execute(null);
                    settings.OpenBrowserSupportCommand.Execute(null);
                });
                await session.Until(() => session.Printed.Contains("[browser] https://support.example"), "the support page");
                foreach (var line in new[] { "[email] to info@oceanpartner.example", "[email] to info@landpartner.example", "[browser] https://www.oceanpartner.example", "[browser] https://www.landpartner.example", "[share] ", "[browser] https://store.example/", "privacy-policy" })
                    Assert.Contains(line, session.Printed);

                Ui(() => home.RefreshCommand.Execute(null));
                await session.Until(() => !home.IsRefreshing && home.RestaurantsItemsSource.Count == 20, "the list in miles");
                // After a reload the row distances carry the " mi" suffix, so the chosen unit
                // applies to distance text.
                Assert.EndsWith(" mi", Ui(() => home.RestaurantsItemsSource[0].Distance));
            }
        }

        [Fact]
        public async Task PushTokenSentAndNotificationOpensRestaurant()
        {
            using (var session = await Start())
            {
                await session.Home();
                // The raised token refresh is handled by the app, which sends the token to the
                // server without being awaited.
                Ui(() => CrossFirebasePushNotification.Current.RaiseTokenRefresh("push-token-1"));
                var device = await session.ServerDevice();
                // The polling loop makes at most 100 reads 50 ms apart, about 5 seconds, and stops
                // as soon as the token shows up.
                for (var i = 0; i < 100 && (string)device["push_token"] != "push-token-1"; i++)
                    device = await Task.Delay(50).ContinueWith(t => session.ServerDevice()).Unwrap();
                Assert.Equal("push-token-1", (string)device["push_token"]);

                // The notification payload carries the restaurant id as the string "22", which
                // opens that restaurant's details.
                Ui(() => CrossFirebasePushNotification.Current.RaiseNotificationOpened(new Dictionary<string, object> { { "id", "22" } }));
                await session.Until(() => session.Top is RestaurantDetailPage, "the restaurant");
                Assert.Equal("Trattoria Centrale", session.TopModel<RestaurantDetailPageModel>().Name);
            }
        }

        [Fact]
        public async Task OfflineOpeningShowsPopupAndOkClosesIt()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // With SR_NETWORK set to "none", tapping a row raises a GeneralPopup and the tab
                // root stays on top.
                Environment.SetEnvironmentVariable("SR_NETWORK", "none");

                Ui(() => home.RestaurantSelectedItem = home.RestaurantsItemsSource[0]);
                await session.Until(() => PopupNavigation.Instance.PopupStack.Count == 1, "the popup");
                var popup = Assert.IsType<GeneralPopup>(PopupNavigation.Instance.PopupStack[0]);
                Assert.IsType<TabRootPage>(session.Top);

                // The popup's only button is clicked through IButtonController, and that click
                // closes the popup.
                Ui(() => ((IButtonController)Find<Button>(popup)).SendClicked());
                await session.Until(() => PopupNavigation.Instance.PopupStack.Count == 0, "the popup closed");
            }
        }

        [Fact]
        public async Task InfoFrameMoreInfoAndCloseKeptClosed()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // The info frame is visible on a fresh start, and its more-info command opens the
                // certification site.
                Assert.True(home.IsFrameVisible);
                Ui(() => home.LblMoreInfoCommand.Execute(null));
                await session.Until(() => session.Printed.Contains("[browser] https://certification.example/"), "the site");

                // The close label is found by its text "X", so changing that text breaks the
                // lookup.
                var close = Find<Label>(home.CurrentPage, l => l.Text == "X");
                Ui(() => ((TapGestureRecognizer)close.GestureRecognizers[0]).SendTapped(close));
                Assert.False(home.IsFrameVisible);

                // After another launch the frame stays hidden, so closing it is stored, not just
                // shown.
                session.Launch();
                Assert.False((await session.Home()).IsFrameVisible);
            }
        }

        [Fact]
        public async Task ReportingStartedAndErrorsTracked()
        {
            using (var session = await Start())
            {
                var home = await session.Home();
                // Start of reporting is logged once the home page is up.
                Assert.Contains("[appcenter] started: Analytics, Crashes", session.Printed);

                // A pin with an empty label and no Tag goes to the pin handler. The handler logs
                // PinClicked, and the NullReferenceException is reported to crash tracking instead
                // of escaping the Ui call.
                Ui(() => home.Map.SelectedPin = new Pin { Label = "" });
                Assert.Contains("PinClicked", session.Printed);
                Assert.Contains("[crashes] System.NullReferenceException", session.Printed);
            }
        }
    }
}
