/*
 * Shows one restaurant row and its favourite icon: the icon is set from IsInFavourites whenever
 * the binding context changes, and a tap flips the flag, swaps the icon and announces the row
 * through MessagingCenter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Utils;

using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages.UserControls {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class RestaurantView : ContentView {
		public RestaurantView () {
			InitializeComponent ();
		}

		protected override void OnBindingContextChanged () {
			base.OnBindingContextChanged ();
			if (BindingContext != null) {
				// The BindingContext has changed, we can update our UI
				var item = BindingContext as RestaurantListResponseModel;
				if (item != null) {
					imgFavourites.Source = item.IsInFavourites ? "preferiti" : "addtopreferiti";
				}
			}
		}

		public void AddToFavourites_Tapped (object sender, EventArgs e) {
			if (BindingContext != null) {
				var item = BindingContext as RestaurantListResponseModel;
				if (item != null) {
					imgFavourites.Source = item.IsInFavourites ? "addtopreferiti.png" : "preferiti.png";
					// Flipped before sending, so receivers see the new state.
					item.IsInFavourites = !item.IsInFavourites;
					MessagingCenter.Send (this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES, item);
				}
			}
		}
	}

}
