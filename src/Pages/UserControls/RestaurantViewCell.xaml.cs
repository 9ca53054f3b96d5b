using System;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantViewCell : ViewCell
    {
        /// <summary>
        /// Handles a tap for either of the two model types the cell can be bound to; a context of
        /// any other type, or null, is ignored.
        /// </summary>
        public void AddToFavourites_Tapped(object sender, EventArgs e)
        {
            if (BindingContext != null && BindingContext is RestaurantListResponseModel restaurant)
            {
                // The icon is chosen from the flag before it flips. For example, true shows
                // "addtopreferiti.png" and the flag becomes false.
                imgFavourites.Source = restaurant.IsInFavourites ? "addtopreferiti.png" : "preferiti.png";
                restaurant.IsInFavourites = !restaurant.IsInFavourites;
                // Subscribers get the same model object after the flip, so they read its new
                // favourite state, with this cell as the sender.
                MessagingCenter.Send(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES, restaurant);
            }
            else if (BindingContext != null && BindingContext is FavouriteModel favourite)
            {
                imgFavourites.Source = favourite.IsInFavourites ? "addtopreferiti.png" : "preferiti.png";
                favourite.IsInFavourites = !favourite.IsInFavourites;
                MessagingCenter.Send(this, GlobalConstants.MESSAGE_ADD_REMOVE_FAVOURITES, favourite);
            }
        }

        public RestaurantViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext != null && BindingContext is RestaurantListResponseModel restaurant)
            {
                // Sets the starting icon each time a cell is bound or reused: true shows
                // "preferiti" and false shows "addtopreferiti".
                imgFavourites.Source = restaurant.IsInFavourites ? "preferiti" : "addtopreferiti";
            }
            else if (BindingContext != null && BindingContext is FavouriteModel favourite)
            {
                imgFavourites.Source = favourite.IsInFavourites ? "preferiti" : "addtopreferiti";
            }
        }
    }
}
