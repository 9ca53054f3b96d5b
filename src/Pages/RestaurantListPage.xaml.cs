/*
 * The home tab: search bars, filters, info frame, list, map, history and place suggestions, all
 * bound to RestaurantListPageModel. The code-behind opens the history when a bar gets the focus,
 * turns the places bar's suggestions into autocomplete rows, and closes the search views when the
 * page model tells that a search or a filter ran.
 */
using System;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.PageModels;
using SustainableRestaurants.Pages.UserControls.PlacesSearchBar;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SustainableRestaurants.Pages
{
    public partial class RestaurantListPage : ContentPage
    {
        RestaurantListPageModel PageModel { get; set; }

        public RestaurantListPage()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            PageModel = BindingContext as RestaurantListPageModel;
            base.OnBindingContextChanged();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Subscribe<RestaurantListPageModel>(this, GlobalConstants.MESSAGE_SEARCH_RESTAURANT, s => HideSearchViews());
            MessagingCenter.Subscribe<RestaurantListPageModel>(this, GlobalConstants.MESSAGE_SEARCH_CITY, s => HideSearchViews());
            MessagingCenter.Subscribe<RestaurantListPageModel>(this, GlobalConstants.MESSAGE_FILTER_TAPPED, s => HideSearchViews());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<RestaurantListPageModel>(this, GlobalConstants.MESSAGE_SEARCH_RESTAURANT);
            MessagingCenter.Unsubscribe<RestaurantListPageModel>(this, GlobalConstants.MESSAGE_SEARCH_CITY);
            MessagingCenter.Unsubscribe<RestaurantListPageModel>(this, GlobalConstants.MESSAGE_FILTER_TAPPED);
        }

        void SearchBar_Focused(object sender, FocusEventArgs e)
        {
            PageModel.FillSearchView();
            PageModel.IsSearchViewVisible = true;
        }

        void PlacesBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            PageModel.IsActivityIndicatorVisible = (e.NewTextValue ?? "").Length >= PlacesBar.MinimumSearchText;
        }

        void PlacesBar_PlacesRetrieved(object sender, AutoCompleteResult result)
        {
            PageModel.IsActivityIndicatorVisible = false;
            PageModel.AutocompleteItemsSource.Clear();
            foreach (var prediction in result.AutoCompletePlaces)
            {
                PageModel.AutocompleteItemsSource.Add(new AutocompleteModel { Name = prediction.Description, PlaceID = prediction.Place_ID });
            }
            PageModel.IsAutocompleteViewVisible = true;
        }

        /// <summary>
        /// Once closed, the info frame stays closed: the page model reads the stored key at start.
        /// </summary>
        void CloseFrame_Tapped(object sender, EventArgs e)
        {
            Preferences.Set(GlobalConstants.PREFERENCES_CLOSE_FRAME_KEY, true);
            PageModel.IsFrameVisible = false;
        }

        private void HideSearchViews()
        {
            NameSearchBar.Unfocus();
            PlacesBar.Unfocus();
            PageModel.IsSearchViewVisible = false;
            PageModel.IsAutocompleteViewVisible = false;
        }
    }
}
