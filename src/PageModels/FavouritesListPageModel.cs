/*
 * Shows the favourite restaurants stored locally in Realm and opens a restaurant's details when
 * one is tapped. On each appearance it subscribes to add/remove messages from restaurant cells and
 * reads the stored favourites. It then asks the user service which IDs are still favourites,
 * passes the others to AddRemoveFavourite, and rebuilds RestaurantsItemsSource from what remains.
 * The subscription is removed on disappearing, so messages are handled only while the page is
 * shown. A tap sets RestaurantSelectedItem, which runs RestaurantSelected: with internet it
 * fetches the details and pushes the detail page, and with no network it shows a popup.
 */
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Pages.PopupPages;
using SustainableRestaurants.Pages.UserControls;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Services.RestaurantServices;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Utils;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using System.Linq;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// FavouriteList PageModels
    /// </summary>
    public class FavouritesListPageModel : BasePageModel
    {
        /// <summary>
        /// The bound list is cleared and refilled on each appearance rather than replaced, so the
        /// view keeps the same collection instance.
        /// </summary>
        private ObservableCollection<FavouriteModel> _restaurantsItemsSource;
        private FavouriteModel _restaurantSelectedItem;
        private bool _lblFavouritesVisible;
        private bool _listVisible;
        private readonly IRestaurantService _restaurantService;
        private readonly IUserService _userService;
        public FavouritesListPageModel(IRestaurantService restaurantService, IUserService userService)
        {
            _restaurantService = restaurantService;
            _userService = userService;
            RestaurantsItemsSource = new ObservableCollection<FavouriteModel>();
        }

        /// <summary>
        /// Setting this also sets IsLblFavouritesVisible to the opposite value, so the list and the
        /// empty-favourites label are never both shown after this setter runs.
        /// </summary>
        public bool IsListVisible
        {
            get => _listVisible;
            set
            {
                _listVisible = value;
                IsLblFavouritesVisible = !value;
                RaisePropertyChanged();
            }
        }
        public bool IsLblFavouritesVisible
        {
            get => _lblFavouritesVisible;
            set
            {
                _lblFavouritesVisible = value;
                RaisePropertyChanged();
            }
        }
        public ObservableCollection<FavouriteModel> RestaurantsItemsSource
        {
            get => _restaurantsItemsSource;
            set
            {
                _restaurantsItemsSource = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Acts as a tap trigger. Any non-null value is cleared from the field at once and handed
        /// to RestaurantSelected, so the getter then reads null and tapping the same restaurant
        /// again still fires.
        /// </summary>
        public FavouriteModel RestaurantSelectedItem
        {
            get => _restaurantSelectedItem;
            set
            {
                _restaurantSelectedItem = value;
                if (value != null)
                {
                    _restaurantSelectedItem = null;
                    RestaurantSelected.Execute(value);
                }
            }
        }

        public Command<FavouriteModel> RestaurantSelected
        {
            get
            {
                // A new Command is built on every get. Only None and Internet are handled; other
                // NetworkAccess values, such as Local or ConstrainedInternet, do nothing except
                // the property notification at the end.
                return new Command<FavouriteModel>(async (restaurant) =>
                {
                    switch (Connectivity.NetworkAccess)
                    {
                        case NetworkAccess.None:
                            Device.BeginInvokeOnMainThread(async () => { await PopupNavigation.Instance.PushAsync(new GeneralPopup(), true); });
                            break;
                        case NetworkAccess.Internet:
                            RestaurantDetailsRequestModel detailsRequestModel = new RestaurantDetailsRequestModel()
                            {
                                DeviceId = await GetDeviceIdAsync()
                            };
                            var tmpresponse = await _restaurantService.GetRestaurantDetailsAsync
                                (detailsRequestModel, await GetLocalAccessToken(), restaurant.Id);
                            if (tmpresponse != null)
                            {
                                // The distance from the tapped card replaces whatever the details
                                // response holds, so the detail page shows the same distance as
                                // the list.
                                tmpresponse.Distance = restaurant.Distance;
                                await CoreMethods.PushPageModel<RestaurantDetailPageModel>(tmpresponse, false, true);
                            }
                            break;
                    }

                    // This is raised in every branch, so the bound view reads the cleared null
                    // selection and the tapped row is no longer marked.
                    RaisePropertyChanged(nameof(RestaurantSelectedItem));
                });
            }
        }

        /// <summary>
        /// Listens for add/remove messages from restaurant cells, then loads favourites from Realm,
        /// drops those the server no longer reports and rebuilds the list. Any exception is
        /// swallowed, so a failed check leaves the list as it was.
        /// </summary>
        protected override async void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // This subscription is paired with the Unsubscribe in ViewIsDisappearing, so each
            // appearance adds one subscription and each disappearance removes it.
            MessagingCenter.Subscribe<RestaurantViewCell, FavouriteModel>(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES, (arg1, arg2) => { AddRemoveFavourite(arg2); });
            try
            {
                //Get favourites
                var allFavourites = realmInstance.All<RestaurantListFavouriteModel>();
                var temprestaurants = allFavourites.ToList();
                if (temprestaurants != null && temprestaurants.Count > 0)
                {
                    // Visibility is decided from the local count before the server check runs.
                    IsListVisible = true;
                    //Check favourites
                    List<long> favourites = new List<long>();
                    foreach (RestaurantListFavouriteModel item in temprestaurants)
                    {
                        favourites.Add(item.Id);
                    }
                    CheckFavouritesModel checkFavouritesModel = new CheckFavouritesModel()
                    {
                        DeviceId = await GetDeviceIdAsync(),
                        Favourites = favourites
                    };
                    var res = await _userService.CheckFavouritesAsync(checkFavouritesModel, await GetLocalAccessToken(), GetUserID());
                    // Entries are removed only when the server returns a non-empty list; a null
                    // response or an empty list keeps every local favourite. Example: local IDs 3,
                    // 5 and 8 with a server list of 3 and 8 remove only 5.
                    if (res != null && res.Favourites != null && res.Favourites.Count > 0)
                    {
                        var itemsForRemove = temprestaurants.Where(o => !res.Favourites.Contains(o.Id)).ToList();
                        if (itemsForRemove != null && itemsForRemove.Count > 0)
                        {
                            foreach (var item in itemsForRemove)
                            {
                                //Remove items from the list
                                temprestaurants.RemoveAll(x => x.Id == item.Id);
                                // Only the Id is filled in, which identifies the entry the server
                                // did not confirm.
                                AddRemoveFavourite(new FavouriteModel { Id = item.Id });
                            }
                        }
                    }

                    //Clear Items
                    RestaurantsItemsSource.Clear();
                    //Re-Fill Items
                    FillList(temprestaurants);
                }
                else
                {
                    IsListVisible = false;
                }
            }
            catch (Exception)
            {

            }

        }
        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);
            MessagingCenter.Unsubscribe<RestaurantViewCell, FavouriteModel>(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES);
        }

        /// <summary>
        /// Copies each stored favourite into a FavouriteModel for the list and sets IsInFavourites
        /// to true on every entry, because everything on this page comes from the favourites store.
        /// </summary>
        private void FillList(List<RestaurantListFavouriteModel> temprestaurants)
        {
            foreach (var item in temprestaurants)
            {
                FavouriteModel tmp = new FavouriteModel()
                {
                    Id = item.Id,
                    Name = item?.Name,
                    Address = item?.Address,
                    Distance = item?.Distance,
                    FoeCertification = item.FoeCertification,
                    FosCertification = item.FosCertification,
                    IsGold = item.IsGold,
                    ImageFirst = item.ImageFirst,
                    IsInFavourites = true
                };
                RestaurantsItemsSource.Add(tmp);
            }
        }
    }
}
