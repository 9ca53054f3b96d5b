/*
 * Loads restaurants from the restaurant service and shows them both as a bound list and as map
 * pins with a card carousel. The results can come from the device position, from the map camera
 * centre, from a name search or from a place picked in autocomplete. Each load path clears
 * RestaurantsItemsSource, the carousel and the pins, then passes the reply to FillResults.
 * FillResults rebuilds restaurantsTotalItemsSource, so the FOS, FOE and Gold filters can re-filter
 * locally without a new request. The page counter and searchRestaurantModel are shared state:
 * while searchRestaurantModel is set, load-more and refresh repeat that search, and otherwise they
 * ask for the nearby list. currentPinClicked tracks the one enlarged pin, a 10-second timer keeps
 * the device location current, and semSlim keeps Init and the map/list toggle from running at the
 * same time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Rg.Plugins.Popup.Services;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Pages.PopupPages;
using SustainableRestaurants.Pages.UserControls;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Resx;
using SustainableRestaurants.Services.RestaurantServices;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Utils;
using Xamarin.Forms;
using Xamarin.Essentials;
using Color = Xamarin.Forms.Color;
using Command = Xamarin.Forms.Command;
using Device = Xamarin.Forms.Device;
using View = Xamarin.Forms.View;
using Position = Xamarin.Forms.GoogleMaps.Position;
using PanCardView;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Clustering;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Bound properties raise change notifications by a string name, so renaming a property also
    /// means changing the string passed to RaisePropertyChanged, or the view stops updating.
    /// </summary>
    public class RestaurantListPageModel : BasePageModel
    {
        /// <summary>
        /// A lock with a single permit, taken by both Init and IconMapCommand. A map/list toggle
        /// tapped while the first load is still running waits until that load has finished filling
        /// the list and pins.
        /// </summary>
        private SemaphoreSlim semSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Backing list for the page. The constructor creates it once, and every load path clears
        /// and refills the same instance rather than replacing it.
        /// </summary>
        private ObservableCollection<RestaurantListResponseModel> restaurantsItemsSource;

        /// <summary>
        /// The geolocation plugin's shared instance. It is used to check availability in the
        /// constructor and to start continuous listening in ExecuteStartTrackingTripCommandAsync.
        /// </summary>
        public IGeolocator Geolocator => CrossGeolocator.Current;

        private Color btnAllBackgroundColor;

        private Color btnAllTextColor;

        private string btnFOSImage;

        private string btnFOEImage;

        private string btnGoldImage;

        private RestaurantListResponseModel restaurantSelectedItem;

        private bool isMapViewVisible;

        private string iconMapListSource;

        private bool isListViewVisible = true;

        private ObservableCollection<View> carouselViewSource;

        /// <summary>
        /// The pin currently shown with its big icon. UpdatePinIcon toggles between sizes rather
        /// than setting one, so each path shrinks this pin before enlarging the next one and then
        /// stores the new pin here.
        /// </summary>
        private Pin currentPinClicked;

        /// <summary>
        /// The clustered map, assigned from outside this class. Most pin code uses Map?. and copes
        /// with null, but the paths that call Map.MoveToRegion or set Map.MyLocationEnabled
        /// directly need it assigned before they run.
        /// </summary>
        public ClusteredMap Map;

        private bool isSearchViewVisible;

        private ObservableCollection<SearchViewModel> searchViewItemsSource;

        private bool isGPSActive;

        private SearchViewModel searchViewSelectedItem;

        private readonly IRestaurantService _restaurantService;

        private readonly IUserService _userService;

        private bool isClearHistoryVisible;

        private bool isLabelNoRestaurantsVisible;

        /// <summary>
        /// Cached so that StartTrackingTripCommand hands out the same command instance on every
        /// read.
        /// </summary>
        private System.Windows.Input.ICommand startTrackingTripCommand;

        private string nameSearchText;

        /// <summary>
        /// Starts empty rather than null because SearchCityCommand reads AddressSearchText.Length
        /// without a null check.
        /// </summary>
        private string addressSearchText = "";

        private bool isFrameVisible = true;

        /// <summary>
        /// Interval of 10000 ms, that is 10 seconds. The constructor sets AutoReset and starts it,
        /// so UpdateLocation runs every 10 seconds for the life of the page model.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(10000);

        private RestaurantView carouselSelectedItem;

        /// <summary>
        /// Set by ItemSwipedCommand and cleared by ItemAppearingCommand once it finds and centres
        /// the pin. Only a card change that follows a swipe moves the map; setting SelectedIndex in
        /// code does not.
        /// </summary>
        private bool isItemSwiped;

        private bool isBtnLoadMoreVisible;

        /// <summary>
        /// The active filter: All, FOS, FOE or Gold. The filter commands skip the rebuild when the
        /// tapped filter is already active, and RefreshCommand reapplies it after reloading.
        /// </summary>
        private EFilter selectedFilter;

        private string lblMapListRestaurantListPage;

        private bool isShowingUser;

        private ObservableCollection<AutocompleteModel> autocompleteItemsSource;

        private AutocompleteModel autocompleteSelectedItem;

        /// <summary>
        /// The unfiltered results as the service returned them. FillResults replaces its contents
        /// and load-more appends to it, and the filter methods build the visible list from it.
        /// </summary>
        private ObservableCollection<RestaurantListResponseModel> restaurantsTotalItemsSource = new ObservableCollection<RestaurantListResponseModel>();

        private bool isAutocompleteViewVisible;

        private bool isActivityIndicatorVisible;

        /// <summary>
        /// Counts how many times GetCurrentPosition has asked for the location permission. It is
        /// never reset, so after two requests the page stops asking.
        /// </summary>
        private int isPermissionChecked;

        private bool isBtnLoadMoreListVisible;

        /// <summary>
        /// The query of the current name or place search. When it is null, load-more and refresh
        /// fetch the plain nearby list instead of repeating a search.
        /// </summary>
        private SearchRestaurantModel searchRestaurantModel;

        private bool isRefreshing;

        /// <summary>
        /// Latitude of the place picked in autocomplete, kept as a string with a dot as decimal
        /// separator. It feeds typed searches, saved searches and the nearby branch of load-more.
        /// </summary>
        private string autocompleteLatitude;

        private string autocompleteLongitude;

        private bool isLabelNoPlacesVisible;

        /// <summary>
        /// Remembers whether the All filter has another page to load. The FOS, FOE and Gold
        /// commands hide the load-more button, and BtnAllCommand uses this flag to show it again.
        /// </summary>
        private bool isGeneralBtnLoadMoreListVisible;

        private bool isMyLocationEnabled;

        public RestaurantView CarouselSelectedItem
        {
            get
            {
                return carouselSelectedItem;
            }

            set
            {
                carouselSelectedItem = value;
                RaisePropertyChanged("CarouselSelectedItem");
            }
        }

        public ObservableCollection<RestaurantListResponseModel> RestaurantsItemsSource
        {
            get
            {
                return restaurantsItemsSource;
            }

            set
            {
                restaurantsItemsSource = value;
                RaisePropertyChanged("RestaurantsItemsSource");
            }
        }

        public Color BtnAllBackgroundColor
        {
            get
            {
                return btnAllBackgroundColor;
            }

            set
            {
                btnAllBackgroundColor = value;
                // Setting the background also sets the text: white when the background is the
                // selected hex used for the active All button, dark for any other color such as
                // the white used by the other filters.
                BtnAllTextColor = value == Color.FromHex("#e51b13") ? Color.White : Color.FromHex("#130f0e");
                RaisePropertyChanged("BtnAllBackgroundColor");
            }
        }

        public Color BtnAllTextColor
        {
            get
            {
                return btnAllTextColor;
            }

            set
            {
                btnAllTextColor = value;
                RaisePropertyChanged("BtnAllTextColor");
            }
        }

        public string BtnFOSImage
        {
            get
            {
                return btnFOSImage;
            }

            set
            {
                btnFOSImage = value;
                RaisePropertyChanged("BtnFOSImage");
            }
        }

        public string BtnFOEImage
        {
            get
            {
                return btnFOEImage;
            }

            set
            {
                btnFOEImage = value;
                RaisePropertyChanged("BtnFOEImage");
            }
        }

        public string BtnGoldImage
        {
            get
            {
                return btnGoldImage;
            }

            set
            {
                btnGoldImage = value;
                RaisePropertyChanged("BtnGoldImage");
            }
        }

        public RestaurantListResponseModel RestaurantSelectedItem
        {
            get
            {
                return restaurantSelectedItem;
            }

            set
            {
                // Acts as a tap rather than a selection. A non-null value is cleared at once and
                // handed to RestaurantSelected, so the list keeps no highlighted row and tapping
                // the same row again still fires.
                restaurantSelectedItem = value;

                if (value != null)
                {
                    restaurantSelectedItem = null;
                    // RestaurantSelected raises the change for RestaurantSelectedItem when it
                    // finishes, which lets the view pick up the cleared null value.
                    RestaurantSelected.Execute(value);
                }
            }
        }

        public bool IsMapViewVisible
        {
            get
            {
                return isMapViewVisible;
            }

            set
            {
                // Map and list are exclusive: showing the map hides the list and hiding the map
                // shows the list.
                isMapViewVisible = value;
                IsListViewVisible = !value;
                RaisePropertyChanged("IsMapViewVisible");
            }
        }

        public string IconMapListSource
        {
            get
            {
                return iconMapListSource;
            }

            set
            {
                iconMapListSource = value;
                RaisePropertyChanged("IconMapListSource");
            }
        }

        public bool IsListViewVisible
        {
            get
            {
                return isListViewVisible;
            }

            set
            {
                isListViewVisible = value;
                RaisePropertyChanged("IsListViewVisible");
            }
        }

        public ObservableCollection<View> CarouselViewSource
        {
            get
            {
                return carouselViewSource;
            }

            set
            {
                carouselViewSource = value;
                RaisePropertyChanged("CarouselViewSource");
            }
        }

        /// <summary>
        /// Assigned once in the constructor from LoadMapStyle.
        /// </summary>
        public MapStyle MapStyle { get; set; }

        public bool IsSearchViewVisible
        {
            get
            {
                return isSearchViewVisible;
            }

            set
            {
                isSearchViewVisible = value;
                // Also drives IsListViewVisible: showing the search view hides the list, and
                // hiding it shows the list.
                IsListViewVisible = !value;
                RaisePropertyChanged("IsSearchViewVisible");
            }
        }

        public ObservableCollection<SearchViewModel> SearchViewItemsSource
        {
            get
            {
                return searchViewItemsSource;
            }

            set
            {
                searchViewItemsSource = value;
                RaisePropertyChanged("SearchViewItemsSource");
            }
        }

        public bool IsGPSActive
        {
            get
            {
                return isGPSActive;
            }

            set
            {
                isGPSActive = value;
                RaisePropertyChanged("IsGPSActive");
            }
        }

        public SearchViewModel SearchViewSelectedItem
        {
            get
            {
                return searchViewSelectedItem;
            }

            set
            {
                // The same tap pattern as RestaurantSelectedItem. The value is cleared and handed
                // to SearchViewSelected, which raises the change afterwards.
                searchViewSelectedItem = value;

                if (value != null)
                {
                    searchViewSelectedItem = null;
                    SearchViewSelected.Execute(value);
                }
            }
        }

        public string NameSearchText
        {
            get
            {
                return nameSearchText;
            }

            set
            {
                nameSearchText = value;
                RaisePropertyChanged("NameSearchText");
            }
        }

        public string AddressSearchText
        {
            get
            {
                return addressSearchText;
            }

            set
            {
                addressSearchText = value;
                RaisePropertyChanged("AddressSearchText");
            }
        }

        public bool IsFrameVisible
        {
            get
            {
                return isFrameVisible;
            }

            set
            {
                isFrameVisible = value;
                RaisePropertyChanged("IsFrameVisible");
            }
        }

        public bool IsClearHistoryVisible
        {
            get
            {
                return isClearHistoryVisible;
            }

            set
            {
                isClearHistoryVisible = value;
                RaisePropertyChanged("IsClearHistoryVisible");
            }
        }

        public bool IsLabelNoRestaurantsVisible
        {
            get
            {
                return isLabelNoRestaurantsVisible;
            }

            set
            {
                isLabelNoRestaurantsVisible = value;
                RaisePropertyChanged("IsLabelNoRestaurantsVisible");
            }
        }

        /// <summary>
        /// Centre of the map camera, set from outside this class. BtnLoadMoreCommand reloads the
        /// nearby list around this point.
        /// </summary>
        public double NewCameraLatitude { get; set; }

        public double NewCameraLongitude { get; set; }

        /// <summary>
        /// Device latitude as a string with a dot as decimal separator. It stays empty until
        /// UpdateLocation gets a fix with non-zero coordinates, and an empty value is sent as is in
        /// nearby requests.
        /// </summary>
        public string MyLatitude { get; set; }

        public string MyLongitude { get; set; }

        /// <summary>
        /// The carousel control on the map. The filter methods and the map toggle set its IsVisible
        /// and SelectedIndex directly, without a null check.
        /// </summary>
        public PanCardView.CarouselView MapCarouselView { get; set; }

        public bool IsBtnLoadMoreVisible
        {
            get
            {
                return isBtnLoadMoreVisible;
            }

            set
            {
                isBtnLoadMoreVisible = value;
                RaisePropertyChanged("IsBtnLoadMoreVisible");
            }
        }

        /// <summary>
        /// Set to 1 when the user taps the geolocate button.
        /// </summary>
        public int StatusCamera { get; set; }

        public string LblMapListRestaurantListPage
        {
            get
            {
                return lblMapListRestaurantListPage;
            }

            set
            {
                lblMapListRestaurantListPage = value;
                RaisePropertyChanged("LblMapListRestaurantListPage");
            }
        }

        public bool IsShowingUser
        {
            get
            {
                return isShowingUser;
            }

            set
            {
                isShowingUser = value;
                RaisePropertyChanged("IsShowingUser");
            }
        }

        public bool IsMyLocationEnabled
        {
            get
            {
                return isMyLocationEnabled;
            }

            set
            {
                isMyLocationEnabled = value;
                RaisePropertyChanged("IsMyLocationEnabled");
            }
        }

        public ObservableCollection<AutocompleteModel> AutocompleteItemsSource
        {
            get
            {
                return autocompleteItemsSource;
            }

            set
            {
                autocompleteItemsSource = value;
                RaisePropertyChanged("AutocompleteItemsSource");
            }
        }

        public AutocompleteModel AutocompleteSelectedItem
        {
            get
            {
                return autocompleteSelectedItem;
            }

            set
            {
                // The same tap pattern as the other selected-item properties. The suggestion is
                // handed to AutocompleteSelected, which raises the change afterwards.
                autocompleteSelectedItem = value;

                if (value != null)
                {
                    autocompleteSelectedItem = null;
                    AutocompleteSelected.Execute(value);
                }
            }
        }

        public bool IsAutocompleteViewVisible
        {
            get
            {
                return isAutocompleteViewVisible;
            }

            set
            {
                isAutocompleteViewVisible = value;
                RaisePropertyChanged("IsAutocompleteViewVisible");
            }
        }

        public bool IsActivityIndicatorVisible
        {
            get
            {
                return isActivityIndicatorVisible;
            }

            set
            {
                isActivityIndicatorVisible = value;
                RaisePropertyChanged("IsActivityIndicatorVisible");
            }
        }

        public bool IsBtnLoadMoreListVisible
        {
            get
            {
                return isBtnLoadMoreListVisible;
            }

            set
            {
                isBtnLoadMoreListVisible = value;
                RaisePropertyChanged("IsBtnLoadMoreListVisible");
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }

            set
            {
                isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }

        public bool IsLabelNoPlacesVisible
        {
            get
            {
                return isLabelNoPlacesVisible;
            }

            set
            {
                isLabelNoPlacesVisible = value;
                RaisePropertyChanged("IsLabelNoPlacesVisible");
            }
        }

        /// <summary>
        /// Number of the page to request, starting at 1. Each new search resets it, load-more
        /// increments it, and a failed load-more steps it back.
        /// </summary>
        private int page = 1;

        /// <summary>
        /// Handles a picked place suggestion. It fills the address box, resolves the place id to
        /// coordinates, and then either runs a combined name-and-place search or lists everything
        /// near the place.
        /// </summary>
        public Command<AutocompleteModel> AutocompleteSelected
        {
            get
            {
                return new Command<AutocompleteModel>(async (s) =>
                {
                    AddressSearchText = s.Name;
                    // Looks up the place by its id. A null result skips every load step below, but
                    // the selection is still cleared and SaveSearch still runs.
                    var place = await SustainableRestaurants.Pages.UserControls.PlacesSearchBar.Places.GetPlace(s.PlaceID, "YOUR_GOOGLE_PLACES_API_KEY", null);

                    if (place != null)
                    {
                        // double.ToString uses the current culture, so a comma separator is
                        // swapped for a dot. For example "45,07" becomes "45.07", the form the
                        // service requests and the saved searches use.
                        autocompleteLatitude = place.Latitude.ToString().Replace(",", ".");
                        autocompleteLongitude = place.Longitude.ToString().Replace(",", ".");

                        // Tells the view that a place search has started.
                        MessagingCenter.Send(this, GlobalConstants.MESSAGE_SEARCH_CITY);

                        // With a name typed, the name and the place coordinates are searched
                        // together here. With no name, LoadForAutocomplete lists every restaurant
                        // near the place.
                        if (!string.IsNullOrEmpty(NameSearchText))
                        {
                            // A new search always starts from page 1. Storing the model lets
                            // load-more and refresh repeat this same query.
                            page = 1;
                            searchRestaurantModel = new SearchRestaurantModel
                            {
                                DeviceId = await GetDeviceIdAsync(),
                                QueryWord = string.IsNullOrEmpty(NameSearchText) ? "" : NameSearchText,
                                QueryCity = "",
                                Latitude = string.IsNullOrEmpty(autocompleteLatitude) ? "" : autocompleteLatitude,
                                Longitude = string.IsNullOrEmpty(autocompleteLongitude) ? "" : autocompleteLongitude,
                                Page = page,
                                PerPage = 20,
                            };

                            // The old results, carousel cards and pins are cleared before the new
                            // reply is added, because FillResults only appends.
                            if (RestaurantsItemsSource != null)
                            {
                                RestaurantsItemsSource.Clear();
                            }

                            if (CarouselViewSource != null)
                            {
                                CarouselViewSource = null;
                            }

                            if (Map != null)
                            {
                                Map.Pins.Clear();
                            }

                            var restaurants = await _restaurantService.SearchRestaurantAsync(searchRestaurantModel, await GetLocalAccessToken());

                            if (restaurants != null)
                            {
                                // An empty reply adds one transparent pin with no Tag instead of
                                // leaving the map with no pins. It is posted to the main thread
                                // like the other pin changes.
                                if (restaurants.Count == 0)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        Map?.Pins.Add(new Pin()
                                        {
                                            Label = "",
                                            Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                                        });
                                    });
                                }
                                else
                                {
                                   FillResults(restaurants);

                                    // A full page of 20 means more may exist, so the load-more
                                    // button is shown; 19 or fewer hides it. The private flag
                                    // keeps the value for when the user returns to the All filter.
                                    isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                                    IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                                }

                                IsClearHistoryVisible = true;

                                if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count != 0)
                                {
                                    // Queued after the pin additions that NewSetMapPins posted to
                                    // the main thread, so the first restaurant's pin is expected
                                    // on the map by the time this runs.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                                        {
                                            // Tag holds the restaurant Id boxed by NewSetMapPins.
                                            // The cast unboxes it to long so it can be compared
                                            // with the first list item.
                                            var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                                            if (pin != null)
                                            {
                                                // The previous big pin is shrunk before the new one
                                                // is enlarged, so only one pin stays big.
                                                if (currentPinClicked != null)
                                                {
                                                    UpdatePinIcon(currentPinClicked);
                                                }

                                                UpdatePinIcon(pin);
                                                currentPinClicked = pin;
                                            }
                                        }
                                    });
                                }
                            }

                            IsLabelNoPlacesVisible = false;
                            // The "no restaurants" label follows the list count after the reply
                            // has been applied.
                            IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;
                        }
                        else
                        {
                            // The place value was resolved by the lookup above, so .Value reads
                            // its coordinates directly.
                            await LoadForAutocomplete(place.Latitude.Value, place.Longitude.Value);
                        }
                    }

                    RaisePropertyChanged("AutocompleteSelectedItem");
                    // Records the search in the local history unless a similar entry already
                    // exists.
                    SaveSearch();
                });
            }
        }

        public Command ItemAppearingCommand
        {
            get
            {
                // When a carousel card appears after a swipe, this enlarges the matching pin and
                // centres the map on it within a 1000 m radius. Card changes made in code are
                // ignored because isItemSwiped is false for them.
                return new Command((obj) =>
                {
                    try
                    {
                        if (isItemSwiped)
                        {
                            if (obj != null)
                            {
                                PanCardView.EventArgs.ItemAppearingEventArgs item = obj as PanCardView.EventArgs.ItemAppearingEventArgs;
                                if (item != null && item.Item != null)
                                {
                                    // Only RestaurantView cards whose BindingContext is a
                                    // RestaurantListResponseModel are handled; FillCarousel builds
                                    // cards of that shape.
                                    RestaurantView view = item.Item as RestaurantView;
                                    if (view != null && view.BindingContext != null)
                                    {
                                        if (view.BindingContext is RestaurantListResponseModel resListRespModel)
                                        {
                                            var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == resListRespModel.Id);
                                            if (pin != null)
                                            {
                                                if (currentPinClicked != null)
                                                {
                                                    UpdatePinIcon(currentPinClicked);
                                                }

                                                UpdatePinIcon(pin);
                                                Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                                                    pin.Position, Distance.FromMeters(1000)), true);
                                                currentPinClicked = pin;
                                                // The swipe flag is cleared only when a pin is
                                                // found. If there is no matching pin, the next card
                                                // that appears is still treated as swiped.
                                                isItemSwiped = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged to App Center with the event argument's text and are
                        // not rethrown.
                        Crashes.TrackError(e, new Dictionary<string, string>
                        {
                            { "ItemAppearingCommand", obj != null ? obj.ToString() : "obj" }
                        });
                    }
                });
            }
        }

        public Command ItemSwipedCommand
        {
            get
            {
                return new Command((obj) =>
                {
                    // Marks the next ItemAppearing as caused by the user, so ItemAppearingCommand
                    // moves the map for it.
                    isItemSwiped = true;
                });
            }
        }

        public Command LblMoreInfoCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Opens the certification information page in the browser.
                    await OpenBrowser(new Uri("https://certification.example/"));
                });
            }
        }

        public Command GeolocateTappedCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The camera status is set before anything else.
                    StatusCamera = 1;
                    // The "search this area" button is hidden, since the camera is about to move
                    // to the device.
                    IsBtnLoadMoreVisible = false;

                    // On the map without GPS the user gets a popup instead of a camera move. In
                    // list mode the camera is moved even when IsGPSActive is false.
                    if (IsMapViewVisible && !IsGPSActive)
                    {
                        await PopupNavigation.Instance.PushAsync(new GeneralPopup(AppResources.LblNoGPS));
                    }
                    else
                    {
                        await GetPositionAndSetCamera();
                    }
                });
            }
        }

        public Command<RestaurantListResponseModel> RestaurantSelected
        {
            get
            {
                return new Command<RestaurantListResponseModel>(async (s) =>
                {
                    // Only NetworkAccess.Internet leads to the details page. None shows a generic
                    // popup, and other states such as Local or ConstrainedInternet do nothing
                    // except clear the selection.
                    if (Connectivity.NetworkAccess == NetworkAccess.None)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await PopupNavigation.Instance.PushAsync(new GeneralPopup());
                        });
                    }
                    else if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        RestaurantDetailsRequestModel restaurantDetailsRequestModel = new RestaurantDetailsRequestModel
                        {
                            DeviceId = await GetDeviceIdAsync()
                        };

                        // Fetches the full details of the tapped restaurant by Id. A null reply
                        // leaves the user on this page.
                        var restaurantDetailResponse = await _restaurantService.GetRestaurantDetailsAsync(restaurantDetailsRequestModel,
                            await GetLocalAccessToken(), s.Id);

                        if (restaurantDetailResponse != null)
                        {
                            // The distance shown in the list is copied onto the details model
                            // before navigating, so the details page shows the same value.
                            restaurantDetailResponse.Distance = s.Distance;
                            await CoreMethods.PushPageModel<RestaurantDetailPageModel>(restaurantDetailResponse);
                        }
                    }

                    RaisePropertyChanged("RestaurantSelectedItem");
                });
            }
        }

        public Command BtnAllCommand
        {
            get
            {
                return new Command(() =>
                {
                    // The load-more button is restored from the All-filter flag before the filter
                    // check, so tapping All again also brings the button back.
                    IsBtnLoadMoreListVisible = isGeneralBtnLoadMoreListVisible;

                    // Tapping the active All filter rebuilds nothing, but the filter-tapped
                    // message is still sent below.
                    if (selectedFilter != EFilter.All)
                    {
                        selectedFilter = EFilter.All;
                        InitBtns();
                        BtnAllBackgroundColor = Color.FromHex("#e51b13");
                        BtnAllTextColor = Color.White;

                        if (RestaurantsItemsSource != null)
                        {
                            RestaurantsItemsSource.Clear();
                        }

                        if (CarouselViewSource != null)
                        {
                            CarouselViewSource = null;
                        }

                        if (Map != null)
                        {
                            Map.Pins.Clear();
                        }

                        // Builds the All view from the local total list, keeping items with a FOS
                        // or FOE certification above zero. An item with neither certification is
                        // left out, even if GoldMember is true.
                        var restaurants = restaurantsTotalItemsSource.Where(x => x.FosCertification > 0 || x.FoeCertification > 0).ToList();

                        if (restaurants != null)
                        {
                            var tempCarousel = new ObservableCollection<View>();
                            foreach (var item in restaurants)
                            {
                                // Favourite state is read again from the local Realm store for
                                // each item, so toggles made since the last load show up.
                                var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();
                                item.IsInFavourites = restaurantListFavouriteModel != null ? true : false;

                                // These are the raw items from restaurantsTotalItemsSource, not
                                // copies, so IsInFavourites is set on the shared objects.
                                RestaurantsItemsSource.Add(item);
                                NewSetMapPins(item);

                                // Carousel cards are built only in map mode; in list mode the
                                // carousel stays null.
                                if (IsMapViewVisible)
                                {
                                    tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                                }
                            }

                            if (IsMapViewVisible)
                            {
                                // Setting null first raises a change for an empty source before
                                // the new collection is bound.
                                CarouselViewSource = null;
                                CarouselViewSource = tempCarousel;

                                if (CarouselViewSource != null && CarouselViewSource.Count > 0)
                                {
                                    // The first card is selected, which lines up with the first
                                    // restaurant's pin that is enlarged below.
                                    MapCarouselView.SelectedIndex = 0;
                                }
                            }

                            if (restaurants.Count == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Map?.Pins.Add(new Pin()
                                    {
                                        Label = "",
                                        Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                                    });
                                });
                            }
                        }

                        IsLabelNoPlacesVisible = false;
                        IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                        // The carousel control is hidden when there are no restaurants to show.
                        if (RestaurantsItemsSource == null || RestaurantsItemsSource.Count == 0)
                        {
                            MapCarouselView.IsVisible = false;
                        }
                        else
                        {
                            MapCarouselView.IsVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                                {
                                    var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                                    if (pin != null)
                                    {
                                        if (currentPinClicked != null)
                                        {
                                            UpdatePinIcon(currentPinClicked);
                                        }

                                        UpdatePinIcon(pin);
                                        currentPinClicked = pin;
                                    }
                                }
                            });
                        }
                    }

                    // Sent on every tap, whether or not the filter changed.
                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_FILTER_TAPPED);
                });
            }
        }

        public Command BtnFOSCommand
        {
            get
            {
                return new Command(() =>
                {
                    // The certification filters never page, so the load-more button is hidden
                    // while one is active.
                    IsBtnLoadMoreListVisible = false;

                    if (selectedFilter != EFilter.FOS)
                    {
                        // FOSTapped rebuilds the list only when FOS is not already active.
                        FOSTapped();
                    }

                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_FILTER_TAPPED);
                });
            }
        }

        public Command BtnFOECommand
        {
            get
            {
                return new Command(() =>
                {
                    IsBtnLoadMoreListVisible = false;

                    if (selectedFilter != EFilter.FOE)
                    {
                        FOETapped();
                    }

                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_FILTER_TAPPED);
                });
            }
        }

        public Command BtnGoldCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsBtnLoadMoreListVisible = false;

                    if (selectedFilter != EFilter.Gold)
                    {
                        GoldTapped();
                    }

                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_FILTER_TAPPED);
                });
            }
        }

        public Command IconMapCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Waits for Init to release the lock, so the toggle never works on a
                    // half-filled list.
                    await semSlim.WaitAsync();
                    try
                    {
                        // Clear carousel datasource
                        MapCarouselView.ItemsSource = null;
                        // The carousel stays hidden until a new set of cards is ready below.
                        MapCarouselView.IsVisible = false;

                        // Flips the mode. The icon and label then offer the other mode: list.png
                        // while the map shows, map.png while the list shows.
                        IsMapViewVisible = !IsMapViewVisible;
                        IconMapListSource = IsMapViewVisible ? "list.png" : "map.png";
                        LblMapListRestaurantListPage = IsMapViewVisible
                            ? AppResources.LblMapListRestaurantListList
                            : AppResources.LblMapListRestaurantListMap;

                        // The missing-GPS popup is shown, but the cards are still built
                        // afterwards.
                        if (IsMapViewVisible && !IsGPSActive)
                        {
                            await PopupNavigation.Instance.PushAsync(new GeneralPopup(AppResources.LblNoGPS));
                        }

                        // Builds one card per visible restaurant, in list order. PinClicked
                        // depends on this order when it maps a pin to a card index.
                        if (IsMapViewVisible && RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                        {
                            ObservableCollection<View> tempCarousel = new ObservableCollection<View>();

                            foreach (var item in RestaurantsItemsSource)
                            {
                                var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();

                                tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                            }

                            CarouselViewSource = null;
                            CarouselViewSource = tempCarousel;
                            MapCarouselView.IsVisible = true;

                            // Restaurant coordinates are dot-decimal strings, so they are parsed
                            // with the invariant culture.
                            var latitude = double.Parse(RestaurantsItemsSource[0].Latitude, CultureInfo.InvariantCulture);
                            var longitude = double.Parse(RestaurantsItemsSource[0].Longitude, CultureInfo.InvariantCulture);
                            var actPosition = new Position(latitude, longitude);

                            if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                            {
                                var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                                if (pin != null)
                                {
                                    if (currentPinClicked != null)
                                    {
                                        UpdatePinIcon(currentPinClicked);
                                    }

                                    UpdatePinIcon(pin);
                                    // Centres the map on the first restaurant within a 1000 m
                                    // radius and enlarges its pin.
                                    Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                                        actPosition, Distance.FromMeters(1000)), true);
                                    currentPinClicked = pin;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Released in finally, so a failure inside the toggle, which is caught and
                        // dropped, does not leave Init or later toggles waiting forever.
                        semSlim.Release();
                    }
                });
            }
        }

        public Command<SearchViewModel> SearchViewSelected
        {
            get
            {
                return new Command<SearchViewModel>((s) =>
                {
                    // Tells the view a restaurant search was chosen from history, then clears the
                    // selection by raising the change.
                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_SEARCH_RESTAURANT);
                    RaisePropertyChanged("SearchViewSelectedItem");

                    // Passes the saved entry to SearchCommand, which takes its SearchViewModel
                    // branch and uses the stored text and coordinates.
                    if (SearchCommand != null && SearchCommand.CanExecute(s))
                    {
                        SearchCommand.Execute(s);
                    }
                });
            }
        }

        /// <summary>
        /// Returns to the nearby list around the device, dropping any active search and resetting
        /// the filter to All.
        /// </summary>
        public Command NearbyCommand
        {
            get
            {
                return new Command(async () =>
                {
                    page = 1;

                    // With no search model, later load-more and refresh requests ask for the
                    // nearby list.
                    searchRestaurantModel = null;
                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_SEARCH_RESTAURANT);
                    selectedFilter = EFilter.All;
                    IsSearchViewVisible = false;
                    InitBtns();
                    BtnAllBackgroundColor = Color.FromHex("#e51b13");
                    BtnAllTextColor = Color.White;

                    if (RestaurantsItemsSource != null)
                    {
                        RestaurantsItemsSource.Clear();
                    }

                    if (CarouselViewSource != null)
                    {
                        CarouselViewSource = null;
                    }

                    if (Map != null)
                    {
                        Map.Pins.Clear();
                    }

                    // Uses the last device fix. Before the first fix both coordinates are empty
                    // strings.
                    RestaurantListModel restaurantListModel = new RestaurantListModel
                    {
                        DeviceId = await GetDeviceIdAsync(),
                        Latitude = MyLatitude,
                        Longitude = MyLongitude,
                        Page = 1,
                        PerPage = 20,
                    };

                    var restaurants = await GetListResults(restaurantListModel);

                    if (restaurants != null)
                    {
                        // An empty reply puts the transparent placeholder pin on the map.
                        if (restaurants.Count == 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Map?.Pins.Add(new Pin()
                                {
                                    Label = "",
                                    Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                                });
                            });
                        }
                        else
                        {
                            FillResults(restaurants);
                        }
                    }

                    IsLabelNoPlacesVisible = false;
                    IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;
                });
            }
        }

        /// <summary>
        /// Runs a name and/or place search, either from the typed fields (obj null) or from a saved
        /// history entry (obj a SearchViewModel).
        /// </summary>
        public Command SearchCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    page = 1;
                    // A full-screen loading overlay stays up until HideLoading at the end of this
                    // handler.
                    UserDialogs.Instance.ShowLoading("", MaskType.Black);

                    selectedFilter = EFilter.All;
                    IsSearchViewVisible = false;

                    InitBtns();
                    BtnAllBackgroundColor = Color.FromHex("#e51b13");
                    BtnAllTextColor = Color.White;

                    searchRestaurantModel = new SearchRestaurantModel();

                    if (obj != null && obj is SearchViewModel)
                    {
                        // The fields are emptied while a saved entry runs and refilled from it
                        // afterwards, so the boxes show what was searched.
                        NameSearchText = "";
                        AddressSearchText = "";

                        var searchVM = (SearchViewModel)obj;

                        searchRestaurantModel = new SearchRestaurantModel
                        {
                            DeviceId = await GetDeviceIdAsync(),
                            QueryCity = "",
                            QueryWord = !string.IsNullOrEmpty(searchVM.NameSearchText) ? searchVM.NameSearchText : "",
                            Latitude = string.IsNullOrEmpty(searchVM.AutocompleteLatitude) ? "" : searchVM.AutocompleteLatitude,
                            Longitude = string.IsNullOrEmpty(searchVM.AutocompleteLongitude) ? "" : searchVM.AutocompleteLongitude,
                            Page = page,
                            PerPage = 20,
                        };
                    }
                    else
                    {
                        // Typed search: the autocomplete coordinates are sent only while the
                        // address box has text. If the address was deleted, the search is by name
                        // only even when old coordinates remain.
                        searchRestaurantModel = new SearchRestaurantModel
                        {
                            DeviceId = await GetDeviceIdAsync(),
                            QueryWord = string.IsNullOrEmpty(NameSearchText) ? "" : NameSearchText,
                            QueryCity = "",
                            Latitude = string.IsNullOrEmpty(AddressSearchText) ? "" : autocompleteLatitude,
                            Longitude = string.IsNullOrEmpty(AddressSearchText) ? "" : autocompleteLongitude,
                            Page = page,
                            PerPage = 20,
                        };
                    }

                    if (RestaurantsItemsSource != null)
                    {
                        RestaurantsItemsSource.Clear();
                    }

                    if (CarouselViewSource != null)
                    {
                        CarouselViewSource = null;
                    }

                    if (Map != null)
                    {
                        Map.Pins.Clear();
                    }

                    var restaurants = await _restaurantService.SearchRestaurantAsync(searchRestaurantModel, await GetLocalAccessToken());
                    if (restaurants != null)
                    {
                        if (restaurants.Count == 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Map?.Pins.Add(new Pin()
                                {
                                    Label = "",
                                    Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                                });
                            });
                        }
                        else
                        {
                            FillResults(restaurants);
                            // A full page of 20 shows load-more; fewer hides it.
                            isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                            IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                        }
                    }

                    // Only typed searches go into history, so rerunning a saved entry does not add
                    // it again.
                    if (obj == null)
                    {
                        SaveSearch();
                    }

                    if (obj != null && obj is SearchViewModel)
                    {
                        var searchViewVM = obj as SearchViewModel;

                        if (searchViewVM != null)
                        {
                            // Puts back whichever parts of the saved entry are non-empty.
                            if (!string.IsNullOrEmpty(searchViewVM.NameSearchText) && !string.IsNullOrEmpty(searchViewVM.AddressSearchText))
                            {
                                NameSearchText = searchViewVM.NameSearchText;
                                AddressSearchText = searchViewVM.AddressSearchText;
                            }
                            else if (!string.IsNullOrEmpty(searchViewVM.NameSearchText))
                            {
                                NameSearchText = searchViewVM.NameSearchText;
                            }
                            else if (!string.IsNullOrEmpty(searchViewVM.AddressSearchText))
                            {
                                AddressSearchText = searchViewVM.AddressSearchText;
                            }
                        }
                    }

                    IsClearHistoryVisible = true;
                    IsLabelNoPlacesVisible = false;
                    // Results are already applied here, so the label reflects the final count.
                    IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                    if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count != 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                            {
                                var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                                if (pin != null)
                                {
                                    if (currentPinClicked != null)
                                    {
                                        UpdatePinIcon(currentPinClicked);
                                    }

                                    UpdatePinIcon(pin);
                                    currentPinClicked = pin;
                                }
                            }
                        });
                    }

                    UserDialogs.Instance.HideLoading();
                });
            }
        }

        /// <summary>
        /// Handles the city search action on the address box. Text shorter than 3 characters
        /// empties everything; otherwise the first autocomplete suggestion is used as if the user
        /// had tapped it.
        /// </summary>
        public Command SearchCityCommand
        {
            get
            {
                return new Command((obj) =>
                {
                    page = 1;
                    selectedFilter = EFilter.All;
                    IsSearchViewVisible = false;

                    InitBtns();
                    BtnAllBackgroundColor = Color.FromHex("#e51b13");
                    BtnAllTextColor = Color.White;

                    searchRestaurantModel = null;

                    // With fewer than 3 characters, the total list is also cleared, so a filter
                    // tapped next finds nothing.
                    if (AddressSearchText.Length < 3)
                    {
                        restaurantsTotalItemsSource.Clear();
                        // Shows the "no places" label instead of the "no restaurants" one.
                        IsLabelNoPlacesVisible = true;

                        if (RestaurantsItemsSource != null)
                        {
                            RestaurantsItemsSource.Clear();
                        }

                        CarouselViewSource = null;

                        if (Map != null)
                        {
                            Map.Pins.Clear();
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Map?.Pins.Add(new Pin()
                            {
                                Label = "",
                                Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                            });
                        });
                    }
                    else
                    {
                        // With no suggestions loaded yet, the command does nothing.
                        if (AutocompleteItemsSource != null && AutocompleteItemsSource.Count > 0)
                        {
                            IsLabelNoPlacesVisible = false;
                            AutocompleteSelected.Execute(AutocompleteItemsSource[0]);
                        }
                    }
                });
            }
        }

        public Command ClearHistoryCommand
        {
            get
            {
                return new Command(() =>
                {
                    // The visible history is emptied first, then each stored entry is deleted from
                    // Realm.
                    SearchViewItemsSource?.Clear();

                    var savedSearches = realmInstance.All<SearchViewModel>();
                    if (savedSearches != null)
                    {
                        var savedSearchList = savedSearches.ToList();
                        if (savedSearchList != null)
                        {
                            foreach (var item in savedSearchList)
                            {
                                // Each entry is removed in its own write transaction.
                                using (var transaction = realmInstance.BeginWrite())
                                {
                                    realmInstance.Remove(item);
                                    transaction.Commit();
                                }
                            }

                            // The clear button is hidden once the stored list has been walked,
                            // even when it was already empty.
                            IsClearHistoryVisible = false;
                        }
                    }
                });
            }
        }

        public System.Windows.Input.ICommand StartTrackingTripCommand
        {
            get
            {
                return startTrackingTripCommand ?? (startTrackingTripCommand = new Command(async () => await ExecuteStartTrackingTripCommandAsync()));
            }
        }

        /// <summary>
        /// Despite the name, this replaces the results with the nearby list around the map camera
        /// centre. It does not append a page.
        /// </summary>
        public Command BtnLoadMoreCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The same missing-GPS guard as the geolocate button: in map mode without GPS
                    // only a popup is shown.
                    if (IsMapViewVisible && !IsGPSActive)
                    {
                        await PopupNavigation.Instance.PushAsync(new GeneralPopup(AppResources.LblNoGPS));
                    }
                    else
                    {
                        UserDialogs.Instance.ShowLoading("", MaskType.Black);
                        // LoadBasedOnPosition(double) clears the search fields, so any active
                        // search ends and paging restarts around the camera.
                        await LoadBasedOnPosition(NewCameraLatitude, NewCameraLongitude);
                        UserDialogs.Instance.HideLoading();
                    }
                });
            }
        }

        /// <summary>
        /// Appends the next page of the current search, or of the nearby list when no search is
        /// active. Results are added to the visible list, the pins and the total list without
        /// clearing them.
        /// </summary>
        public Command BtnLoadMoreRestaurantsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // The page is incremented before the request. For example, after page 1 a
                        // tap asks for page 2; a null reply or an exception steps it back to 1 so
                        // the next tap retries page 2.
                        page++;

                        if (searchRestaurantModel != null)
                        {
                            searchRestaurantModel.Page = page;
                            // Reuses the stored search model with only its Page changed.
                            var restaurants = await _restaurantService.SearchRestaurantAsync(searchRestaurantModel, await GetLocalAccessToken());

                            // A failed request loaded nothing, so the next load-more asks for the
                            // same page again.
                            if (restaurants == null)
                            {
                                page--;
                            }

                            if (restaurants != null && restaurants.Count > 0)
                            {
                                foreach (var item in restaurants)
                                {
                                    var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();

                                    var images = FillImages(item);

                                    // Builds a copy for the list that keeps just the first
                                    // available image as ImageFirst. The same copy is made in
                                    // FillResults and FillCarousel.
                                    var restListResp = new RestaurantListResponseModel
                                    {
                                        Name = item.Name,
                                        Address = item.Address,
                                        Distance = item.Distance,
                                        ShowDistance = item.ShowDistance,
                                        FoeCertification = item.FoeCertification,
                                        FosCertification = item.FosCertification,
                                        Id = item.Id,
                                        ImageFirst = images != null && images.Count > 0 ? images[0] : string.Empty,
                                        Latitude = item.Latitude,
                                        Longitude = item.Longitude,
                                        IsInFavourites = restaurantListFavouriteModel != null ? true : false,
                                        GoldMember = item.GoldMember
                                    };

                                    RestaurantsItemsSource.Add(restListResp);
                                    NewSetMapPins(item);

                                    // The raw item goes into the total list, so filters applied
                                    // later include every loaded page.
                                    restaurantsTotalItemsSource.Add(item);
                                }
                            }

                            // A short page hides the button. A full page keeps it, and so does a
                            // null reply, which falls into the else branch and lets the user retry
                            // the same page.
                            if (restaurants != null && restaurants.Count < 20)
                            {
                                isGeneralBtnLoadMoreListVisible = false;
                                IsBtnLoadMoreListVisible = false;
                            }
                            else
                            {
                                isGeneralBtnLoadMoreListVisible = true;
                                IsBtnLoadMoreListVisible = true;
                            }
                        }
                        else
                        {
                            // With no search active, the next nearby page is centred on the
                            // autocomplete place when one is set, otherwise on the device.
                            RestaurantListModel restaurantListModel = new RestaurantListModel
                            {
                                DeviceId = await GetDeviceIdAsync(),
                                Latitude = !string.IsNullOrEmpty(autocompleteLatitude) ? autocompleteLatitude : MyLatitude,
                                Longitude = !string.IsNullOrEmpty(autocompleteLongitude) ? autocompleteLongitude : MyLongitude,
                                Page = page,
                                PerPage = 20,
                            };

                            var restaurants = await GetListResults(restaurantListModel);
                            if (restaurants == null)
                            {
                                page--;
                            }

                            if (restaurants != null && restaurants.Count > 0)
                            {
                                foreach (var item in restaurants)
                                {
                                    var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();

                                    var images = FillImages(item);

                                    var restListResp = new RestaurantListResponseModel
                                    {
                                        Name = item.Name,
                                        Address = item.Address,
                                        Distance = item.Distance,
                                        ShowDistance = item.ShowDistance,
                                        FoeCertification = item.FoeCertification,
                                        FosCertification = item.FosCertification,
                                        Id = item.Id,
                                        ImageFirst = images != null && images.Count > 0 ? images[0] : string.Empty,
                                        Latitude = item.Latitude,
                                        Longitude = item.Longitude,
                                        IsInFavourites = restaurantListFavouriteModel != null ? true : false,
                                        GoldMember = item.GoldMember
                                    };

                                    RestaurantsItemsSource.Add(restListResp);
                                    NewSetMapPins(item);

                                    restaurantsTotalItemsSource.Add(item);
                                }
                            }

                            // This branch only ever hides the button; it never turns it back on.
                            if (restaurants != null && restaurants.Count < 20)
                            {
                                isGeneralBtnLoadMoreListVisible = false;
                                IsBtnLoadMoreListVisible = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Nothing was loaded, so the next load-more asks for the same page again.
                        page--;
                    }
                });
            }
        }

        /// <summary>
        /// Pull-to-refresh. It switches to list view, reloads page 1 of the current search or of
        /// the nearby list, and reapplies the active filter.
        /// </summary>
        public Command RefreshCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsRefreshing = true;
                    page = 1;

                    // Refresh always returns to list view and sets the toggle icon and label to
                    // match.
                    IsMapViewVisible = false;
                    IconMapListSource = IsMapViewVisible ? "list.png" : "map.png";
                    LblMapListRestaurantListPage = IsMapViewVisible ? AppResources.LblMapListRestaurantListList : AppResources.LblMapListRestaurantListMap;

                    if (RestaurantsItemsSource != null)
                    {
                        RestaurantsItemsSource.Clear();
                    }

                    if (CarouselViewSource != null)
                    {
                        CarouselViewSource = null;
                    }

                    if (Map != null)
                    {
                        Map.Pins.Clear();
                    }

                    if (searchRestaurantModel != null)
                    {
                        // Repeats the stored search from page 1 with its other fields unchanged.
                        searchRestaurantModel.Page = page;
                        var restaurants = await _restaurantService.SearchRestaurantAsync(searchRestaurantModel, await GetLocalAccessToken());

                        if (restaurants != null)
                        {
                            if (restaurants.Count == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Map?.Pins.Add(new Pin()
                                    {
                                        Label = "",
                                        Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                                    });
                                });
                            }
                            else
                            {
                                FillResults(restaurants);

                                // Centres the map on the first result within a 1000 m radius,
                                // ready for a later switch to map view.
                                var latitude = double.Parse(restaurants[0].Latitude, CultureInfo.InvariantCulture);
                                var longitude = double.Parse(restaurants[0].Longitude, CultureInfo.InvariantCulture);
                                var actPosition = new Position(latitude, longitude);
                                Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                                    actPosition, Distance.FromMeters(1000)), true);

                                CarouselViewSource = null;
                                // FillResults has just refilled the total list, so a certification
                                // filter is rebuilt from it through its Tapped method. Those
                                // methods clear the list and set selectedFilter again without
                                // checking whether it changed.
                                switch (selectedFilter)
                                {
                                    case EFilter.All:
                                        {
                                            isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                                            IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                                        }
                                        break;
                                    case EFilter.FOS:
                                        {
                                            FOSTapped();
                                            IsBtnLoadMoreListVisible = false;
                                        }
                                        break;
                                    case EFilter.FOE:
                                        {
                                            FOETapped();
                                            IsBtnLoadMoreListVisible = false;
                                        }
                                        break;
                                    case EFilter.Gold:
                                        {
                                            GoldTapped();
                                            IsBtnLoadMoreListVisible = false;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        IsLabelNoPlacesVisible = false;
                        IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                        if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count != 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                                {
                                    var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                                    if (pin != null)
                                    {
                                        if (currentPinClicked != null)
                                        {
                                            UpdatePinIcon(currentPinClicked);
                                        }

                                        UpdatePinIcon(pin);
                                        currentPinClicked = pin;
                                    }
                                }
                            });
                        }
                    }
                    else
                    {
                        RestaurantListModel restaurantListModel = new RestaurantListModel
                        {
                            DeviceId = await GetDeviceIdAsync(),
                            Latitude = !string.IsNullOrEmpty(MyLatitude) ? MyLatitude.Replace(",", ".") : "",
                            Longitude = !string.IsNullOrEmpty(MyLongitude) ? MyLongitude.Replace(",", ".") : "",
                            Page = page,
                            PerPage = 20,
                        };

                        var restaurants = await GetListResults(restaurantListModel);
                        if (restaurants != null)
                        {
                            if (restaurants.Count == 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Map?.Pins.Add(new Pin()
                                    {
                                        Label = "",
                                        Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                                    });
                                });
                            }
                            else
                            {
                                FillResults(restaurants);

                                var latitude = double.Parse(restaurants[0].Latitude, CultureInfo.InvariantCulture);
                                var longitude = double.Parse(restaurants[0].Longitude, CultureInfo.InvariantCulture);
                                var actPosition = new Position(latitude, longitude);
                                Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                                    actPosition, Distance.FromMeters(1000)), true);

                                CarouselViewSource = null;
                                switch (selectedFilter)
                                {
                                    case EFilter.All:
                                        {
                                            isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                                            IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                                        }
                                        break;
                                    case EFilter.FOS:
                                        {
                                            FOSTapped();
                                            IsBtnLoadMoreListVisible = false;
                                        }
                                        break;
                                    case EFilter.FOE:
                                        {
                                            FOETapped();
                                            IsBtnLoadMoreListVisible = false;
                                        }
                                        break;
                                    case EFilter.Gold:
                                        {
                                            GoldTapped();
                                            IsBtnLoadMoreListVisible = false;
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }

                        IsLabelNoPlacesVisible = false;
                        IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                        if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count != 0)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                                {
                                    var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                                    if (pin != null)
                                    {
                                        if (currentPinClicked != null)
                                        {
                                            UpdatePinIcon(currentPinClicked);
                                        }

                                        UpdatePinIcon(pin);
                                        currentPinClicked = pin;
                                    }
                                }
                            });
                        }
                    }

                    // Clears the pull-to-refresh spinner once both branches finish.
                    IsRefreshing = false;
                });
            }
        }

        /// <summary>
        /// Sets up the bound collections and initial button state, loads the saved search history,
        /// reads GPS availability, hooks push notification taps, and starts both the location timer
        /// and continuous location listening.
        /// </summary>
        public RestaurantListPageModel(IRestaurantService restaurantService, IUserService userService)
        {
            _restaurantService = restaurantService;
            _userService = userService;

            AutocompleteItemsSource = new ObservableCollection<AutocompleteModel>();

            // Empty until UpdateLocation gets a non-zero fix.
            MyLatitude = "";
            MyLongitude = "";

            LblMapListRestaurantListPage = AppResources.LblMapListRestaurantListMap;

            RestaurantsItemsSource = new ObservableCollection<RestaurantListResponseModel>();
            SearchViewItemsSource = new ObservableCollection<SearchViewModel>();

            // All is the initial filter; setting the background also sets its text color.
            BtnAllBackgroundColor = Color.FromHex("#e51b13");
            // Resets the certification filter images to their unselected state.
            InitBtns();

            FillSearchView();

            MapStyle = LoadMapStyle();

            // GPS counts as active only when the geolocator exists and geolocation is both
            // available and enabled.
            if (Geolocator != null && Geolocator.IsGeolocationAvailable && Geolocator.IsGeolocationEnabled)
            {
                IsGPSActive = true;
            }
            else
            {
                IsGPSActive = false;
            }

            // The info frame stays hidden once the stored preference says it was closed.
            if (Preferences.Get(GlobalConstants.PREFERENCES_CLOSE_FRAME_KEY, false))
            {
                IsFrameVisible = false;
            }

            // The clear-history button is shown only when Realm holds at least one saved search.
            var savedSearches = realmInstance.All<SearchViewModel>();
            if (savedSearches != null)
            {
                var savedSearchList = savedSearches.ToList();
                if (savedSearchList != null && savedSearchList.Count > 0)
                {
                    IsClearHistoryVisible = true;
                }
            }

            // Tapping a push notification opens the restaurant whose id it carries.
            CrossFirebasePushNotification.Current.OnNotificationOpened += async (s, p) =>
            {
                if (p != null && p.Data != null)
                {
                    await HandleNotification(p.Data);
                }
            };

            timer.AutoReset = true;
            timer.Elapsed += Timer_Elapsed;
            // UpdateLocation first runs 10 seconds after construction; Init calls it right away on
            // its own.
            timer.Start();

            // Starts location listening as soon as the page model is created.
            StartTrackingTripCommand.Execute(null);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // The favourite toggles from list cells and from carousel cards both go to
            // AddRemoveFavourite. These subscriptions are undone in ViewIsDisappearing, so they
            // only apply while the page is visible.
            MessagingCenter.Subscribe<RestaurantViewCell, RestaurantListResponseModel>(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES, (arg1, arg2) =>
            {
                AddRemoveFavourite(arg2);
            });

            MessagingCenter.Subscribe<RestaurantView, RestaurantListResponseModel>(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES, (arg1, arg2) =>
            {
                AddRemoveFavourite(arg2);
            });
        }

        /// <summary>
        /// Runs the first load under semSlim: device info, then location, then the nearby list. It
        /// is async void as an override, so callers do not wait for it.
        /// </summary>
        public override async void Init(object initData)
        {
            base.Init(initData);

            try
            {
                await semSlim.WaitAsync();

                // Each push token refresh re-reads the device info and sends it to the server with
                // the new token and the current notification, miles and language settings.
                CrossFirebasePushNotification.Current.OnTokenRefresh += async (s, p) =>
                {
                    await GetDeviceMeInfo();

                    UpdateDeviceInfoModel updateDeviceInfoModel = new UpdateDeviceInfoModel
                    {
                        DeviceId = await GetDeviceIdAsync(),
                        Notification = GetUseNotifications(),
                        Miles = GetUseMiles(),
                        Language = GetLanguage(),
                        PushToken = p.Token
                    };

                    await _userService.UpdateDeviceInfoAsync(updateDeviceInfoModel, await GetLocalAccessToken(), GetUserID());
                };

                // Device info is fetched first and the location second, so MyLatitude and
                // MyLongitude are set before the nearby request.
                await GetDeviceMeInfo();
                await UpdateLocation();

                // Page and PerPage are left at the model's defaults for this first request.
                RestaurantListModel restaurantListModel = new RestaurantListModel
                {
                    DeviceId = await GetDeviceIdAsync(),
                    Latitude = MyLatitude,
                    Longitude = MyLongitude
                };

                var restaurants = await GetListResults(restaurantListModel);
                if (restaurants != null)
                {
                    if (restaurants.Count == 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Map?.Pins.Add(new Pin()
                            {
                                Label = "",
                                Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                            });
                        });
                    }
                    else
                    {
                        FillResults(restaurants);
                    }
                }

                IsLabelNoPlacesVisible = false;
                IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;
                // The load-more button is shown after the first load whatever the count, unlike
                // the search paths, which require a full page of 20.
                IsBtnLoadMoreListVisible = true;
                isGeneralBtnLoadMoreListVisible = true;
            }
            finally
            {
                semSlim.Release();
            }
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            MessagingCenter.Unsubscribe<RestaurantViewCell, RestaurantListResponseModel>(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES);
            MessagingCenter.Unsubscribe<RestaurantView, RestaurantListResponseModel>(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES);
        }

        /// <summary>
        /// Shows only the FOS-certified restaurants from the total list, with pins, and with
        /// carousel cards in map mode. Used by BtnFOSCommand and by RefreshCommand when FOS is
        /// active.
        /// </summary>
        private void FOSTapped()
        {
            selectedFilter = EFilter.FOS;
            InitBtns();
            // White background; the BtnAllBackgroundColor setter turns the All text dark.
            BtnAllBackgroundColor = Color.White;
            // Only the selected filter gets its active image; InitBtns has just reset the others.
            BtnFOSImage = "seaOriginal.png";

            if (RestaurantsItemsSource != null)
            {
                RestaurantsItemsSource.Clear();
            }

            if (CarouselViewSource != null)
            {
                CarouselViewSource = null;
            }

            if (Map != null)
            {
                Map.Pins.Clear();
            }

            // Filters locally on FosCertification above zero; no request is made.
            var restaurants = restaurantsTotalItemsSource.Where(x => x.FosCertification > 0).ToList();

            if (restaurants != null)
            {
                var tempCarousel = new ObservableCollection<View>();
                foreach (var item in restaurants)
                {
                    var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();
                    // Favourite state is refreshed on the shared total-list objects that are added
                    // to the visible list.
                    item.IsInFavourites = restaurantListFavouriteModel != null ? true : false;

                    RestaurantsItemsSource.Add(item);
                    NewSetMapPins(item);

                    if (IsMapViewVisible)
                    {
                        tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                    }
                }

                if (IsMapViewVisible)
                {
                    // Setting null first raises a change for an empty source before the new cards
                    // are bound.
                    CarouselViewSource = null;
                    CarouselViewSource = tempCarousel;

                    if (CarouselViewSource != null && CarouselViewSource.Count > 0)
                    {
                        MapCarouselView.SelectedIndex = 0;
                    }
                }

                if (restaurants.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Map?.Pins.Add(new Pin()
                        {
                            Label = "",
                            Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                        });
                    });
                }
            }

            IsLabelNoPlacesVisible = false;
            IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

            // MapCarouselView is used without a null check here, so it must be set before a filter
            // is applied.
            if (RestaurantsItemsSource == null || RestaurantsItemsSource.Count == 0)
            {
                MapCarouselView.IsVisible = false;
            }
            else
            {
                MapCarouselView.IsVisible = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                    {
                        var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                        if (pin != null)
                        {
                            if (currentPinClicked != null)
                            {
                                UpdatePinIcon(currentPinClicked);
                            }

                            UpdatePinIcon(pin);
                            currentPinClicked = pin;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The same steps as FOSTapped, but keeping restaurants with a FOE certification above zero
        /// and showing the FOE button image.
        /// </summary>
        private void FOETapped()
        {
            selectedFilter = EFilter.FOE;
            InitBtns();
            BtnAllBackgroundColor = Color.White;
            BtnFOEImage = "earthOriginal.png";

            if (RestaurantsItemsSource != null)
            {
                RestaurantsItemsSource.Clear();
            }

            if (CarouselViewSource != null)
            {
                CarouselViewSource = null;
            }

            if (Map != null)
            {
                Map.Pins.Clear();
            }

            // Filters locally on FoeCertification above zero.
            var restaurants = restaurantsTotalItemsSource.Where(x => x.FoeCertification > 0).ToList();

            if (restaurants != null)
            {
                var tempCarousel = new ObservableCollection<View>();
                foreach (var item in restaurants)
                {
                    var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();
                    item.IsInFavourites = restaurantListFavouriteModel != null ? true : false;

                    RestaurantsItemsSource.Add(item);
                    NewSetMapPins(item);

                    if (IsMapViewVisible)
                    {
                        tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                    }
                }

                if (IsMapViewVisible)
                {
                    CarouselViewSource = null;
                    CarouselViewSource = tempCarousel;

                    if (CarouselViewSource != null && CarouselViewSource.Count > 0)
                    {
                        MapCarouselView.SelectedIndex = 0;
                    }
                }

                if (restaurants.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Map?.Pins.Add(new Pin()
                        {
                            Label = "",
                            Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                        });
                    });
                }
            }

            IsLabelNoPlacesVisible = false;
            IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

            if (RestaurantsItemsSource == null || RestaurantsItemsSource.Count == 0)
            {
                MapCarouselView.IsVisible = false;
            }
            else
            {
                MapCarouselView.IsVisible = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                    {
                        var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                        if (pin != null)
                        {
                            if (currentPinClicked != null)
                            {
                                UpdatePinIcon(currentPinClicked);
                            }

                            UpdatePinIcon(pin);
                            currentPinClicked = pin;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The same steps as FOSTapped, but keeping GoldMember restaurants and showing the gold
        /// button image.
        /// </summary>
        private void GoldTapped()
        {
            selectedFilter = EFilter.Gold;
            InitBtns();
            BtnAllBackgroundColor = Color.White;
            BtnGoldImage = "gold.png";

            if (RestaurantsItemsSource != null)
            {
                RestaurantsItemsSource.Clear();
            }

            if (CarouselViewSource != null)
            {
                CarouselViewSource = null;
            }

            if (Map != null)
            {
                Map.Pins.Clear();
            }

            // Unlike the All filter, this keeps gold members whatever their certifications.
            var restaurants = restaurantsTotalItemsSource.Where(x => x.GoldMember).ToList();

            if (restaurants != null)
            {
                var tempCarousel = new ObservableCollection<View>();
                foreach (var item in restaurants)
                {
                    var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();
                    item.IsInFavourites = restaurantListFavouriteModel != null ? true : false;

                    RestaurantsItemsSource.Add(item);
                    NewSetMapPins(item);

                    if (IsMapViewVisible)
                    {
                        tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                    }
                }

                if (IsMapViewVisible)
                {
                    CarouselViewSource = null;
                    CarouselViewSource = tempCarousel;

                    if (CarouselViewSource != null && CarouselViewSource.Count > 0)
                    {
                        MapCarouselView.SelectedIndex = 0;
                    }
                }

                if (restaurants.Count == 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Map?.Pins.Add(new Pin()
                        {
                            Label = "",
                            Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                        });
                    });
                }
            }

            IsLabelNoPlacesVisible = false;
            IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

            if (RestaurantsItemsSource == null || RestaurantsItemsSource.Count == 0)
            {
                MapCarouselView.IsVisible = false;
            }
            else
            {
                MapCarouselView.IsVisible = true;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                    {
                        var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                        if (pin != null)
                        {
                            if (currentPinClicked != null)
                            {
                                UpdatePinIcon(currentPinClicked);
                            }

                            UpdatePinIcon(pin);
                            currentPinClicked = pin;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Lists every restaurant near a place coordinate by calling the search endpoint with no
        /// query word. The model is stored, so load-more and refresh repeat this place search.
        /// </summary>
        public async Task LoadForAutocomplete(double latitude, double longitude)
        {
            try
            {
                // Load-more stays hidden until the reply shows a full page.
                isGeneralBtnLoadMoreListVisible = false;
                IsBtnLoadMoreListVisible = false;
                page = 1;
                selectedFilter = EFilter.All;

                InitBtns();
                BtnAllBackgroundColor = Color.FromHex("#e51b13");
                BtnAllTextColor = Color.White;

                if (RestaurantsItemsSource != null)
                {
                    RestaurantsItemsSource.Clear();
                }

                if (CarouselViewSource != null)
                {
                    CarouselViewSource = null;
                }

                if (Map != null)
                {
                    Map.Pins.Clear();
                }

                searchRestaurantModel = new SearchRestaurantModel
                {
                    DeviceId = await GetDeviceIdAsync(),
                    Latitude = !string.IsNullOrEmpty(latitude.ToString()) ? latitude.ToString().Replace(",", ".") : "",
                    Longitude = !string.IsNullOrEmpty(longitude.ToString()) ? longitude.ToString().Replace(",", ".") : "",
                    Page = page,
                    PerPage = 20,
                };

                // The same search endpoint as name searches, with QueryWord left unset.
                var restaurants = await _restaurantService.SearchRestaurantAsync(searchRestaurantModel, await GetLocalAccessToken());
                if (restaurants != null)
                {
                    if (restaurants.Count == 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Map?.Pins.Add(new Pin()
                            {
                                Label = "",
                                Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                            });
                        });
                    }
                    else
                    {
                        FillResults(restaurants);

                        // Centres the map on the first result within a 1000 m radius.
                        var latitudePosition = double.Parse(restaurants[0].Latitude, CultureInfo.InvariantCulture);
                        var longitudePosition = double.Parse(restaurants[0].Longitude, CultureInfo.InvariantCulture);
                        var actPosition = new Position(latitudePosition, longitudePosition);
                        Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                            actPosition, Distance.FromMeters(1000)), true);

                        // Cards are built here in both list and map mode, one per result in reply
                        // order.
                        var tempCarousel = new ObservableCollection<View>();
                        foreach (var item in restaurants)
                        {
                            var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();

                            tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                        }

                        CarouselViewSource = null;
                        CarouselViewSource = tempCarousel;

                        // A full page of 20 shows load-more.
                        isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                        IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                    }
                }

                IsLabelNoPlacesVisible = false;
                IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count != 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                        {
                            var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                            if (pin != null)
                            {
                                if (currentPinClicked != null)
                                {
                                    UpdatePinIcon(currentPinClicked);
                                }

                                UpdatePinIcon(pin);
                                currentPinClicked = pin;
                            }
                        }
                    });
                }
            }
            catch (Exception) { }
		}

        /// <summary>
        /// Reloads the nearby list around the given coordinates, used for the map camera centre.
        /// ClearFields drops any search and the autocomplete coordinates, so a later load-more
        /// pages around the device position.
        /// </summary>
        public async Task LoadBasedOnPosition(double latitude, double longitude)
        {
			try
			{
                ClearFields();

                selectedFilter = EFilter.All;

                InitBtns();
                BtnAllBackgroundColor = Color.FromHex("#e51b13");
                BtnAllTextColor = Color.White;

                if (RestaurantsItemsSource != null)
                {
                    RestaurantsItemsSource.Clear();
                }

                if (CarouselViewSource != null)
                {
                    CarouselViewSource = null;
                }

                if (Map != null)
                {
                    Map.Pins.Clear();
                }

                // Page and PerPage are not set, so this request uses the model's defaults.
                RestaurantListModel restaurantListModel = new RestaurantListModel
                {
                    DeviceId = await GetDeviceIdAsync(),
                    Latitude = !string.IsNullOrEmpty(latitude.ToString()) ? latitude.ToString().Replace(",", ".") : "",
                    Longitude = !string.IsNullOrEmpty(longitude.ToString()) ? longitude.ToString().Replace(",", ".") : "",
                };

                var restaurants = await GetListResults(restaurantListModel);
                if (restaurants != null)
                {
                    if (restaurants.Count == 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Map?.Pins.Add(new Pin()
                            {
                                Label = "",
                                Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                            });
                        });
                    }
                    else
                    {
                        FillResults(restaurants);

                        var latitudePosition = double.Parse(restaurants[0].Latitude, CultureInfo.InvariantCulture);
                        var longitudePosition = double.Parse(restaurants[0].Longitude, CultureInfo.InvariantCulture);
                        var actPosition = new Position(latitudePosition, longitudePosition);
                        Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                            actPosition, Distance.FromMeters(1000)), true);

                        // Cards are rebuilt for every result so the carousel matches the new pins
                        // in map mode.
                        var tempCarousel = new ObservableCollection<View>();
                        foreach (var item in restaurants)
                        {
                            var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();

                            tempCarousel.Add(FillCarousel(item, restaurantListFavouriteModel));
                        }

                        CarouselViewSource = null;
                        CarouselViewSource = tempCarousel;

                        isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                        IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                    }
                }

                IsLabelNoPlacesVisible = false;
                IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                // The carousel control is hidden when there are no results.
                if (RestaurantsItemsSource == null || RestaurantsItemsSource.Count == 0)
                {
                    MapCarouselView.IsVisible = false;
                }
                else
                {
                    MapCarouselView.IsVisible = true;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                        {
                            var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                            if (pin != null)
                            {
                                if (currentPinClicked != null)
                                {
                                    UpdatePinIcon(currentPinClicked);
                                }

                                UpdatePinIcon(pin);
                                currentPinClicked = pin;
                            }
                        }
                    });
                }
            }
            catch (Exception) { }
		}

        /// <summary>
        /// Reloads the nearby list around coordinates given as strings and switches the page back
        /// to list view.
        /// </summary>
        public async Task LoadBasedOnPosition(string latitude, string longitude)
        {
			try
			{
                IsMapViewVisible = false;
                IconMapListSource = IsMapViewVisible ? "list.png" : "map.png";
                LblMapListRestaurantListPage = IsMapViewVisible ? AppResources.LblMapListRestaurantListList : AppResources.LblMapListRestaurantListMap;
                // ClearFields runs before the request, so page is 1 when it is read below.
                ClearFields();
                selectedFilter = EFilter.All;

                InitBtns();
                BtnAllBackgroundColor = Color.FromHex("#e51b13");
                BtnAllTextColor = Color.White;

                if (RestaurantsItemsSource != null)
                {
                    RestaurantsItemsSource.Clear();
                }

                if (CarouselViewSource != null)
                {
                    CarouselViewSource = null;
                }

                if (Map != null)
                {
                    Map.Pins.Clear();
                }

                RestaurantListModel restaurantListModel = new RestaurantListModel
                {
                    DeviceId = await GetDeviceIdAsync(),
                    Latitude = !string.IsNullOrEmpty(latitude) ? latitude.Replace(",", ".") : "",
                    Longitude = !string.IsNullOrEmpty(longitude) ? longitude.Replace(",", ".") : "",
                    Page = page,
                    PerPage = 20,
                };

                var restaurants = await GetListResults(restaurantListModel);
                if (restaurants != null)
                {
                    if (restaurants.Count == 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Map?.Pins.Add(new Pin()
                            {
                                Label = "",
                                Icon = BitmapDescriptorFactory.FromBundle("pinTrasparente.png"),

                            });
                        });
                    }
                    else
                    {
                        FillResults(restaurants);

                        var latitudePosition = double.Parse(restaurants[0].Latitude, CultureInfo.InvariantCulture);
                        var longitudePosition = double.Parse(restaurants[0].Longitude, CultureInfo.InvariantCulture);
                        var actPosition = new Position(latitudePosition, longitudePosition);
                        Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                            actPosition, Distance.FromMeters(1000)), true);

                        // No cards are built here because the view was switched to list mode
                        // above.
                        CarouselViewSource = null;
                        isGeneralBtnLoadMoreListVisible = restaurants.Count >= 20;
                        IsBtnLoadMoreListVisible = restaurants.Count >= 20;
                    }
                }

                IsLabelNoPlacesVisible = false;
                IsLabelNoRestaurantsVisible = RestaurantsItemsSource.Count == 0;

                if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count != 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (RestaurantsItemsSource != null && RestaurantsItemsSource.Count > 0)
                        {
                            var pin = Map?.Pins.FirstOrDefault(x => (long)x.Tag == RestaurantsItemsSource[0].Id);
                            if (pin != null)
                            {
                                if (currentPinClicked != null)
                                {
                                    UpdatePinIcon(currentPinClicked);
                                }

                                UpdatePinIcon(pin);
                                currentPinClicked = pin;
                            }
                        }
                    });
                }
            }
            catch (Exception) { }
		}

        /// <summary>
        /// Replaces the total list with the reply and appends display copies to the visible list,
        /// adding a pin for each. The caller must clear RestaurantsItemsSource and the pins first,
        /// since this only adds.
        /// </summary>
        private void FillResults(List<RestaurantListResponseModel> list)
        {
            try
            {
                if (list != null)
                {
                    // The total list is reset only when a list was passed, so a null reply keeps
                    // the previous items for the filters.
                    restaurantsTotalItemsSource.Clear();
                    foreach (var item in list)
                    {
                        var restaurantListFavouriteModel = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == item.Id).FirstOrDefault();

                        // The copy keeps only the first available image.
                        var images = FillImages(item);

                        var restListResp = new RestaurantListResponseModel
                        {
                            Name = item.Name,
                            Address = item.Address,
                            Distance = item.Distance,
                            ShowDistance = item.ShowDistance,
                            FoeCertification = item.FoeCertification,
                            FosCertification = item.FosCertification,
                            Id = item.Id,
                            ImageFirst = images != null && images.Count > 0 ? images[0] : string.Empty,
                            Latitude = item.Latitude,
                            Longitude = item.Longitude,
                            IsInFavourites = restaurantListFavouriteModel != null ? true : false,
                            GoldMember = item.GoldMember
                        };

                        RestaurantsItemsSource.Add(restListResp);
                        // The pin is built from the raw item; only Id, coordinates and
                        // certifications matter for it.
                        NewSetMapPins(item);

                        // The raw item, not the copy, is kept for the filters. Its IsInFavourites
                        // is set later, when a filter runs.
                        restaurantsTotalItemsSource.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged to App Center and swallowed, leaving whatever was added before
                // the failure.
                Crashes.TrackError(e, new Dictionary<string, string> {
                { "FillResults", "" }});
            }
        }

		/// <summary>
		/// Collects the non-null image fields in order, from first to fifth. For example, with
		/// ImageFirst null and ImageSecond "a", the result is ["a"], so a copy's ImageFirst becomes
		/// "a". An empty string counts as present.
		/// </summary>
		private List<string> FillImages(RestaurantListResponseModel item)
        {
            List<string> listImages = new List<string>();

            if (item.ImageFirst != null)
            {
                listImages.Add(item.ImageFirst);
            }

            if (item.ImageSecond != null)
            {
                listImages.Add(item.ImageSecond);
            }

            if (item.ImageThird != null)
            {
                listImages.Add(item.ImageThird);
            }

            if (item.ImageFourth != null)
            {
                listImages.Add(item.ImageFourth);
            }

            if (item.ImageFifth != null)
            {
                listImages.Add(item.ImageFifth);
            }

            return listImages;
        }

        /// <summary>
        /// Builds one carousel card bound to a display copy of the restaurant, with a tap that
        /// opens its details.
        /// </summary>
        private View FillCarousel(RestaurantListResponseModel item, RestaurantListFavouriteModel restaurantListFavouriteModel)
        {
            var images = FillImages(item);

            RestaurantView restaurantView = new RestaurantView();
            var restaurantListResponseModel = new RestaurantListResponseModel
            {
                Name = item.Name,
                Address = item.Address,
                Distance = item.Distance,
                ShowDistance = item.ShowDistance,
                FoeCertification = item.FoeCertification,
                FosCertification = item.FosCertification,
                Id = item.Id,
                ImageFirst = images != null && images.Count > 0 ? images[0] : string.Empty,
                Latitude = item.Latitude,
                Longitude = item.Longitude,
                IsInFavourites = restaurantListFavouriteModel != null ? true : false,
                GoldMember = item.GoldMember
            };

            TapGestureRecognizer gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (s, e) =>
            {
                // The handler reads the tapped view's BindingContext rather than capturing the
                // copy, so it follows whatever model the card is bound to.
                var restListRespModel = (RestaurantListResponseModel)((RestaurantView)s).BindingContext;
                if (RestaurantSelected != null && RestaurantSelected.CanExecute(restListRespModel))
                {
                    RestaurantSelected.Execute(restListRespModel);
                }
            };
            restaurantView.GestureRecognizers.Add(gestureRecognizer);
            // The card is bound to its own copy, separate from the list item with the same Id.
            restaurantView.BindingContext = restaurantListResponseModel;

            return restaurantView;
        }

        /// <summary>
        /// Starts continuous location updates once. When geolocation is off or unavailable, it
        /// shows an alert instead, and any exception is swallowed.
        /// </summary>
        public async Task ExecuteStartTrackingTripCommandAsync()
        {
            try
            {
                // Already listening means nothing to do, so repeated calls do not start a second
                // listener.
                if (!Geolocator.IsListening)
                {
                    if (Geolocator.IsGeolocationAvailable && Geolocator.IsGeolocationEnabled)
                    {
                        // Desired accuracy of 10 metres.
                        Geolocator.DesiredAccuracy = 10;
                        // Updates arrive at most every 10 seconds and after at least 0.1 m of
                        // movement, with heading included, and keep coming in the background
                        // without automatic pausing.
                        await Geolocator.StartListeningAsync(TimeSpan.FromSeconds(10), 0.1, true, new ListenerSettings
                        {
                            AllowBackgroundUpdates = true,
                            ActivityType = ActivityType.Fitness,
                            PauseLocationUpdatesAutomatically = false
                        });
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("Geolocation Disabled", "Please ensure that geolocation is enabled and permissions are allowed for Named to start a recording.", "OK");
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs on each 10-second tick of the timer started in the constructor.
        /// </summary>
        private async void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // async void because this is an event handler; UpdateLocation catches its own
            // failures. The timer fires on a pool thread, and the update sets map properties, so it
            // runs on the main thread.
            await Device.InvokeOnMainThreadAsync(UpdateLocation);
        }

        /// <summary>
        /// Opens the details page for the restaurant id in a notification payload. A payload
        /// without an "id" key is ignored.
        /// </summary>
        private async Task HandleNotification(IDictionary<string, object> data)
        {
            if (data.ContainsKey("id"))
            {
                data.TryGetValue("id", out object val);

                long restaurantId;
                // An id that does not parse leaves restaurantId at 0, and that id is still
                // requested.
                long.TryParse(val.ToString(), out restaurantId);

                RestaurantDetailsRequestModel restaurantDetailsRequestModel = new RestaurantDetailsRequestModel
                {
                    DeviceId = await GetDeviceIdAsync()
                };

                var restaurant = await _restaurantService.GetRestaurantDetailsAsync(restaurantDetailsRequestModel,
                    await GetLocalAccessToken(), restaurantId);

                // A null reply keeps the user on this page.
                if (restaurant != null)
                {
                    await CoreMethods.PushPageModel<RestaurantDetailPageModel>(restaurant);
                }
            }
        }

        /// <summary>
        /// Fetches the nearby list with the stored access token. It may return null, which every
        /// caller checks.
        /// </summary>
        public async Task<List<RestaurantListResponseModel>> GetListResults(RestaurantListModel restaurantListModel)
        {
            return await _restaurantService.GetRestaurantListAsync(restaurantListModel, await GetLocalAccessToken());
        }

		/// <summary>
		/// Gets a fix, stores it as dot-decimal strings and sends it to the server. A zero result,
		/// which GetCurrentPosition returns when it has no fix, changes nothing.
		/// </summary>
		private async Task UpdateLocation()
		{
			var actPosition = await GetCurrentPosition();

			// Both coordinates must be non-zero, so the (0, 0) fallback from GetCurrentPosition is
			// never stored or sent.
			if (Math.Abs(actPosition.Latitude) > 0 && Math.Abs(actPosition.Longitude) > 0)
			{
				// The server copy is formatted with the invariant culture, which always uses a
				// dot.
				UpdateLocationModel updateLocationModel = new UpdateLocationModel
				{
					DeviceId = await GetDeviceIdAsync(),
					Latitude = actPosition.Latitude.ToString(CultureInfo.InvariantCulture),
					Longitude = actPosition.Longitude.ToString(CultureInfo.InvariantCulture)
				};

				// Formatted with the current culture, then any comma is swapped for a dot, giving
				// the same dot form the rest of the class expects.
				MyLatitude = actPosition.Latitude.ToString();
				MyLongitude = actPosition.Longitude.ToString();

				if (!string.IsNullOrEmpty(MyLatitude))
				{
					MyLatitude = MyLatitude.Replace(",", ".");
				}

				if (!string.IsNullOrEmpty(MyLongitude))
				{
					MyLongitude = MyLongitude.Replace(",", ".");
				}

				await _userService.UpdateLocationAsync(updateLocationModel, await GetLocalAccessToken());
			}
		}

		/// <summary>
		/// Reloads the history list from Realm. Each entry is inserted at index 0, so the entry the
		/// store returns last is shown first. Errors leave the list as far as it got.
		/// </summary>
		public void FillSearchView()
		{
			try
			{
                SearchViewItemsSource.Clear();

                var savedSearches = realmInstance.All<SearchViewModel>();
                if (savedSearches != null)
                {
                    var savedSearchList = savedSearches.ToList();
                    if (savedSearchList != null)
                    {
                        foreach (var item in savedSearchList)
                        {
                            SearchViewItemsSource.Insert(0, item);
                        }
                    }
                }
            }
            catch (Exception) { }

		}

        /// <summary>
        /// Resets all three certification filter images to their unselected look; each caller then
        /// sets the image or color of the filter it selects.
        /// </summary>
        private void InitBtns()
        {
            BtnFOSImage = "disabled";
            BtnFOEImage = "earthOriginalCopy.png";
            BtnGoldImage = "goldDisabled.png";

            // The map icon is reset only in list mode; in map mode the toggle icon stays list.png.
            if (!IsMapViewVisible)
            {
                IconMapListSource = "map.png";
            }
        }

        /// <summary>
        /// Called when the user taps a pin. It shrinks the old big pin, selects the card with the
        /// same index as the restaurant in the list, and enlarges the tapped pin.
        /// </summary>
        public void PinClicked(Pin pin)
        {
            try
            {
                if (currentPinClicked != null)
                {
                    UpdatePinIcon(currentPinClicked);
                }

                var restaurant = RestaurantsItemsSource.FirstOrDefault(x => x.Id == (long)pin.Tag);
                if (restaurant != null)
                {
                    // The card index equals the list index because the carousel is built from
                    // RestaurantsItemsSource in the same order. If no carousel has been built,
                    // this lookup throws and the error is logged.
                    var index = RestaurantsItemsSource.IndexOf(restaurant);
                    CarouselSelectedItem = (RestaurantView)CarouselViewSource[index];
                    UpdatePinIcon(pin);
                }

                // Stored even when no restaurant matched, so the next tap shrinks this pin.
                currentPinClicked = pin;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> {
                { "PinClicked", "" }});
            }
        }

        /// <summary>
        /// Makes a different pin the big one and centres the map on it within a 1000 m radius.
        /// Passing the pin that is already big does nothing.
        /// </summary>
        private void UpdatePin(Pin pin)
        {
            if (pin != null && pin != currentPinClicked)
            {
                UpdatePinIcon(pin);
                if (currentPinClicked != null)
                {
                    UpdatePinIcon(currentPinClicked);
                }

                currentPinClicked = pin;

                Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                    pin.Position, Distance.FromMeters(1000)), true);
            }
        }

        /// <summary>
        /// Swaps each pin icon between its small and big form. Unknown ids, such as the placeholder
        /// pin, and the missing icon of a restaurant with no certification are left unchanged.
        /// </summary>
        private void UpdatePinIcon(Pin pin)
        {
            // Icon.Id is the bundle name given to FromBundle, so these cases match the names
            // NewSetMapPins uses. Each small name maps to its big name and back.
            switch (pin.Icon?.Id)
            {
                case "sea.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("seaBig.png");
                    }
                    break;
                case "earth.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("earthBig.png");
                    }
                    break;
                case "double.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("doubleBig.png");
                    }
                    break;
                case "goldpin.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("goldBig.png");
                    }
                    break;
                case "seaBig.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("sea.png");
                    }
                    break;
                case "earthBig.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("earth.png");
                    }
                    break;
                case "doubleBig.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("double.png");
                    }
                    break;
                case "goldBig.png":
                    {
                        pin.Icon = BitmapDescriptorFactory.FromBundle("goldpin.png");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds a map pin for one restaurant, tagged with its Id. The icon is chosen by priority:
        /// gold member first, then both certifications, then FOE alone, then FOS alone. For
        /// example, a gold member with FOE 1 gets goldpin.png.
        /// </summary>
        public void NewSetMapPins(RestaurantListResponseModel restListRespModel)
        {
            // A restaurant with no gold flag and no certifications keeps a null icon, which
            // UpdatePinIcon leaves unchanged.
            BitmapDescriptor icon = null;

            if (restListRespModel.GoldMember)
            {
                icon = BitmapDescriptorFactory.FromBundle("goldpin.png");
            }
            else if (restListRespModel.FoeCertification > 0 && restListRespModel.FosCertification > 0)
            {
                icon = BitmapDescriptorFactory.FromBundle("double.png");
            }
            else if (restListRespModel.FoeCertification > 0)
            {
                icon = BitmapDescriptorFactory.FromBundle("earth.png");

            }
            else if (restListRespModel.FosCertification > 0)
            {
                icon = BitmapDescriptorFactory.FromBundle("sea.png");
            }

            // Parsing happens before the main-thread post, so a coordinate that is not in
            // dot-decimal form throws in the caller.
            var latitude = double.Parse(restListRespModel.Latitude, CultureInfo.InvariantCulture);
            var longitude = double.Parse(restListRespModel.Longitude, CultureInfo.InvariantCulture);
            var pos = new Position(latitude, longitude);

            // The pin is created and added on the main thread, queued behind any earlier pin work.
            Device.BeginInvokeOnMainThread(() =>
            {
                var pin = new Pin()
                {
                    Position = pos,
                    Label = "",
                    Icon = icon,
                    Tag = restListRespModel.Id,
                };

                // Tag carries the Id that every pin lookup in this class unboxes with (long).
                Map?.Pins?.Add(pin);
            });
        }

        /// <summary>
        /// Takes a single high-accuracy fix and centres the map on it within a 1000 m radius. Every
        /// failure, including missing support, disabled location or denied permission, is
        /// swallowed, so the camera simply stays put.
        /// </summary>
        public async Task GetPositionAndSetCamera()
        {
            try
            {
                var actPosition = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High));
                if (actPosition != null)
                {
                    Console.WriteLine(
                        $"Latitude: {actPosition.Latitude}, Longitude: {actPosition.Longitude}, Altitude: {actPosition.Altitude}");
                    var position = new Position(actPosition.Latitude, actPosition.Longitude);
                    Map.MoveToRegion(MapSpan.FromCenterAndRadius(
                        position, Distance.FromMeters(1000)), true);
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the device position, or (0, 0) when there is no permission or no fix. It also
        /// keeps IsGPSActive, IsShowingUser and the map's my-location layer in step with the
        /// permission state.
        /// </summary>
        public async Task<Position> GetCurrentPosition()
        {
            var actualPosition = new Position(0, 0);
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The map is used directly, so if Map is still null this throws and the outer
                    // catch returns (0, 0).
                    Map.MyLocationEnabled = false;
                    IsMyLocationEnabled = false;
                    IsGPSActive = false;
                    IsShowingUser = false;

                    // Asks for permission only on the first two calls in the life of this page
                    // model. For example, after two refusals every later tick returns (0, 0)
                    // without a prompt.
                    if (isPermissionChecked < 2)
                    {
                        await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Location);
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Plugin.Permissions.Abstractions.Permission.Location });
                        // The status from the request replaces the checked one, so a grant here is
                        // used straight away below.
                        status = results[Plugin.Permissions.Abstractions.Permission.Location];
                        isPermissionChecked++;
                    }
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    IsGPSActive = true;
                    IsShowingUser = true;
                    Map.MyLocationEnabled = true;
                    IsMyLocationEnabled = true;

                    try
                    {
                        // Waits at most 5 seconds for a high-accuracy fix. A null location returns
                        // (0, 0) with the GPS flags still on.
                        var actPosition = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High, new TimeSpan(0, 0, 5)));
                        if (actPosition != null)
                        {
                            Console.WriteLine(
                                $"Latitude: {actPosition.Latitude}, Longitude: {actPosition.Longitude}, Altitude: {actPosition.Altitude}");
                            actualPosition = new Position(actPosition.Latitude, actPosition.Longitude);
                            IsGPSActive = true;
                        }

                        return actualPosition;
                    }
                    catch (FeatureNotSupportedException)
                    {
                        IsGPSActive = false;
                        IsShowingUser = false;

                        return actualPosition;
                    }
                    catch (FeatureNotEnabledException)
                    {
                        IsGPSActive = false;
                        IsShowingUser = false;
                        return actualPosition;
                    }
                    catch (PermissionException)
                    {
                        IsShowingUser = false;
                        IsGPSActive = false;
                        return actualPosition;
                    }
                    catch (Exception)
                    {
                        IsGPSActive = false;
                        IsShowingUser = false;
                        return actualPosition;
                    }
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    IsGPSActive = false;
                    IsShowingUser = false;
                }
            }
            catch (Exception)
            {
                IsGPSActive = false;
                IsShowingUser = false;

                return actualPosition;
            }

            return actualPosition;
        }

        /// <summary>
        /// Stores the current search fields in the history unless a similar entry exists. With both
        /// fields, a match is any entry whose text contains both. With only a name, the entry's
        /// SearchText must equal the name. With only an address, the entry's address must contain
        /// it.
        /// </summary>
        private void SaveSearch()
		{
            var savedSearches = realmInstance.All<SearchViewModel>();
            if (savedSearches != null)
            {
                var savedSearchList = savedSearches.ToList();
                if (savedSearchList != null)
                {
                    bool resultSimilitud = false;
                    // With both fields empty, nothing is checked and nothing is saved.
                    if (!string.IsNullOrEmpty(NameSearchText) || !string.IsNullOrEmpty(AddressSearchText))
                    {
                        foreach (var item in savedSearchList)
                        {
                            if (!string.IsNullOrEmpty(NameSearchText) && !string.IsNullOrEmpty(AddressSearchText))
                            {
                                // For example, a saved "pizza Rome" matches a name of "pizza" with
                                // an address of "Rome", so nothing is added.
                                resultSimilitud = item.SearchText.Contains(NameSearchText.Trim()) && item.SearchText.Contains(AddressSearchText.Trim()) ? true : false;
                            }
                            else if (!string.IsNullOrEmpty(NameSearchText))
                            {
                                if (item.NameSearchText != null)
                                {
                                    resultSimilitud = item.SearchText == NameSearchText.Trim() ? true : false;
                                }
                            }
                            else if (!string.IsNullOrEmpty(AddressSearchText))
                            {
                                if (item.AddressSearchText != null)
                                {
                                    resultSimilitud = item.AddressSearchText.Contains(AddressSearchText.Trim()) ? true : false;
                                }
                            }

                            // The loop stops at the first similar entry. A later entry that fails
                            // the test cannot reset the flag after a match.
                            if (resultSimilitud)
                            {
                                break;
                            }
                        }

                        if (!resultSimilitud)
                        {
                            SaveStringLocally();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one history entry whose shape depends on which fields are set. Entries with an
        /// address store the autocomplete coordinates so a replay can search the same place;
        /// name-only entries store none.
        /// </summary>
        private void SaveStringLocally()
        {
            if (!string.IsNullOrEmpty(NameSearchText) && !string.IsNullOrEmpty(AddressSearchText))
            {
                // Realm's Write wraps the add in a single transaction.
                realmInstance.Write(() =>
                {
                    realmInstance.Add(new SearchViewModel()
                    {
                        SearchText = NameSearchText.Trim() + " " + AddressSearchText.Trim(),
                        NameSearchText = NameSearchText.Trim(),
                        AddressSearchText = AddressSearchText.Trim(),
                        AutocompleteLatitude = autocompleteLatitude,
                        AutocompleteLongitude = autocompleteLongitude,
                    });
                });
            }
            else if (!string.IsNullOrEmpty(NameSearchText))
            {
                realmInstance.Write(() =>
                {
                    realmInstance.Add(new SearchViewModel()
                    {
                        SearchText = NameSearchText.Trim(),
                        NameSearchText = NameSearchText.Trim(),
                    });
                });
            }
            else if (!string.IsNullOrEmpty(AddressSearchText))
            {
                realmInstance.Write(() =>
                {
                    realmInstance.Add(new SearchViewModel()
                    {
                        SearchText = AddressSearchText.Trim(),
                        AddressSearchText = AddressSearchText.Trim(),
                        AutocompleteLatitude = autocompleteLatitude,
                        AutocompleteLongitude = autocompleteLongitude,
                    });
                });
            }
        }

        /// <summary>
        /// Drops the current search: the page goes back to 1, load-more is hidden, and the search
        /// text and autocomplete coordinates are emptied. Later load-more and refresh calls then
        /// use the nearby list around the device.
        /// </summary>
        private void ClearFields()
		{
            isGeneralBtnLoadMoreListVisible = false;
            IsBtnLoadMoreListVisible = false;
            page = 1;

            searchRestaurantModel = null;
            NameSearchText = "";
            AddressSearchText = "";
            autocompleteLatitude = "";
            autocompleteLongitude = "";
        }
    }
}
