/*
 * View model for a restaurant detail page that fills its bindable properties from one
 * RestaurantDetailsResponseModel passed to Init. Each property setter raises a change notification
 * for the UI. FillLabels copies the response fields, works out the visibility flags, checks the
 * local favourites store and builds the image carousel. It also stores the response as
 * currentItem, which SetMapPins later reads to pick a marker icon. The commands open maps, the
 * browser or the dialer from the stored values, or toggle the favourite state and pass a snapshot
 * to AddRemoveFavourite.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Models.RemoteModels;
using Xamarin.Forms.GoogleMaps.Clustering;
using SustainableRestaurants.Models.LocalModels;
using FFImageLoading.Forms;
using SustainableRestaurants.Resx;
using SustainableRestaurants.Utils;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Xamarin.Forms.GoogleMaps;
using System.Linq;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Binding state is set once per Init; nothing clears it, so a second Init overwrites each
    /// field that FillLabels reaches before any exception.
    /// </summary>
    public class RestaurantDetailPageModel : BasePageModel
    {

        private int position;
        public int Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
                RaisePropertyChanged("Position");
            }
        }

        /// <summary>
        /// Replaced as a whole by FillCarousel rather than edited in place, so bound views get one
        /// property change instead of one notification per added item.
        /// </summary>
        private ObservableCollection<View> carouselViewSource;
        public ObservableCollection<View> CarouselViewSource
        {
            get { return carouselViewSource; }
            set { carouselViewSource = value; RaisePropertyChanged("CarouselViewSource"); }
        }

        private string imgSource;
        public string ImgSource
        {
            get { return imgSource; }
            set
            {
                imgSource = value;
                RaisePropertyChanged("ImgSource");
            }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; RaisePropertyChanged("Name"); }
        }

        private string address;
        public string Address
        {
            get { return address; }
            set { address = value; RaisePropertyChanged("Address"); }
        }

        private string distance;
        public string Distance
        {
            get { return distance; }
            set { distance = value; RaisePropertyChanged("Distance"); }
        }

        /// <summary>
        /// Holds the raw certification level from the response; SetMapPins treats any value above
        /// zero as certified.
        /// </summary>
        private int fOSCertificationNumber;
        public int FOSCertificationNumber
        {
            get { return fOSCertificationNumber; }
            set
            {
                fOSCertificationNumber = value;

                RaisePropertyChanged("FOSCertificationNumber");

            }
        }

        private int fOECertificationNumber;

        public int FOECertificationNumber
        {
            get { return fOECertificationNumber; }
            set
            {
                fOECertificationNumber = value;

                RaisePropertyChanged("FOECertificationNumber");

            }
        }


        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; RaisePropertyChanged("Description"); }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; RaisePropertyChanged("PhoneNumber"); }
        }

        private string webSite;
        public string WebSite
        {
            get { return webSite; }
            set
            {
               
                webSite = value;
                RaisePropertyChanged("WebSite");
            }
        }

        private string tripadvisorLink;
        public string TripadvisorLink
        {
            get { return tripadvisorLink; }
            set
            {
                tripadvisorLink = value; RaisePropertyChanged("TripadvisorLink");
            }
        }

        private string deliveryLink;
        public string DeliveryLink
        {
            get { return deliveryLink; }
            set
            {
                deliveryLink = value; RaisePropertyChanged("DeliveryLink");
            }
        }



        private bool isGold;
        public bool IsGold
        {
            get { return isGold; }
            set { isGold = value; RaisePropertyChanged("IsGold"); }
        }

        private string addToFavouritesImageSource;
        public string AddToFavouritesImageSource
        {
            get
            {
                return addToFavouritesImageSource;
            }
            set
            {
                addToFavouritesImageSource = value;
                RaisePropertyChanged("AddToFavouritesImageSource");
            }
        }

        private bool isInFavourites;
        /// <summary>
        /// The setter keeps AddToFavouritesImageSource in step with this flag, so the icon and the
        /// state cannot disagree.
        /// </summary>
        public bool IsInFavourites
        {
            get
            {
                return isInFavourites;
            }
            set
            {
                isInFavourites = value;
                // The image property is assigned before IsInFavourites is raised, so both
                // notifications fire on every set, even when the value does not change.
                AddToFavouritesImageSource = value ? "preferitiBig.png" : "addtopreferitiBig.png";
                RaisePropertyChanged("IsInFavourites");

            }
        }

        /// <summary>
        /// Loaded once in the constructor and never raised, so the view must read it after
        /// construction.
        /// </summary>
        public MapStyle MapStyle { get; set; }

        private double latitude;
        public double Latitude
        {
            get { return latitude; }
            set
            {
                latitude = value;
                RaisePropertyChanged("Latitude");
            }
        }

        private double longitude;
        public double Longitude
        {
            get { return longitude; }
            set { longitude = value; RaisePropertyChanged("Longitude"); }
        }

        /// <summary>
        /// Must be assigned from outside before SetMapPins runs, because that method adds to
        /// Map.Pins directly.
        /// </summary>
        public ClusteredMap Map;

        /// <summary>
        /// Each read of a command property builds a new Command instance; bindings normally read it
        /// once, so this only matters to code that compares instances.
        /// </summary>
        public Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    this.CoreMethods.PopPageModel();
                });

            }
        }



        public Command NavigateCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // Coordinates are made culture-neutral by swapping commas for dots. For
                        // example, a latitude printed as "45,4642" under an Italian culture
                        // becomes "45.4642" in the query. Any failure to build the Uri or open it
                        // falls through to the alert.
                        Device.OpenUri(new Uri(string.Format("https://www.google.com/maps/search/?api=1&query={0},{1}", Latitude.ToString().Replace(",", "."), Longitude.ToString().Replace(",", "."))));
                    }
                    catch (Exception)
                    {
                        await CoreMethods.DisplayAlert(AppResources.LblAlertWarning, AppResources.AlertErrorOpeningMap, "OK");
                    }

                });

            }
        }

        /// <summary>
        /// Set at the end of FillLabels and read by SetMapPins; it stays null if Init never
        /// received a response model or if FillLabels threw before reaching it.
        /// </summary>
        private RestaurantDetailsResponseModel currentItem;

        private bool isTripAdvVisible;
        public bool IsTripAdvVisible
        {
            get => isTripAdvVisible;
            set { isTripAdvVisible = value; RaisePropertyChanged("IsTripAdvVisible"); }

        }
        private bool isDeliveryLinkVisible;
        public bool IsDeliveryLinkVisible
        {
            get => isDeliveryLinkVisible;
            set { isDeliveryLinkVisible = value; RaisePropertyChanged("IsDeliveryLinkVisible"); }

        }

        private bool isWebsiteVisible;
        public bool IsWebsiteVisible
        {
            get => isWebsiteVisible;
            set { isWebsiteVisible = value; RaisePropertyChanged("IsWebsiteVisible"); }
        }

        private bool isDistanceVisible;
        public bool IsDistanceVisible
        {
            get => isDistanceVisible;
            set { isDistanceVisible = value; RaisePropertyChanged("IsDistanceVisible"); }
        }

        /// <summary>
        /// Restaurant identifier copied from the response; used only as the Id of the favourite
        /// snapshot.
        /// </summary>
        long id;
        string lblTitlePage;
        public string LblTitlePage
        {
            get => lblTitlePage;
            set
            {
                lblTitlePage = value;
                RaisePropertyChanged("LblTitlePage");
            }
        }


        private bool isPhoneNumberVisible;
        public bool IsPhoneNumberVisible
        {
            get => isPhoneNumberVisible;
            set
            {
                isPhoneNumberVisible = value;
                RaisePropertyChanged("IsPhoneNumberVisible");
            }
        }



        /// <summary>
        /// The toggle happens before the snapshot is built, so the model sent to AddRemoveFavourite
        /// already carries the new IsInFavourites value.
        /// </summary>
        public Command AddToFavouritesCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsInFavourites = !IsInFavourites;
                    // Latitude and longitude are stored as text produced by the current culture's
                    // ToString, with no comma replacement.
                    FavouriteModel favourite = new FavouriteModel()
                    {
                        Address = this.Address,
                        Distance = this.Distance,
                        FoeCertification = this.FOECertificationNumber,
                        FosCertification = this.FOSCertificationNumber,
                        Id = this.id,
                        ImageFirst = this.ImgSource,
                        IsGold = this.IsGold,
                        IsInFavourites = this.IsInFavourites,
                        Latitude = this.Latitude.ToString(),
                        Longitude = this.Longitude.ToString(),
                        Name = this.Name
                    };
                    // Receives the post-toggle snapshot; its IsInFavourites field tells which of
                    // the two states the user just chose.
                    AddRemoveFavourite(favourite);
                });

            }
        }
        /// <summary>
        /// A null WebSite makes the Uri constructor throw ArgumentNullException, and a relative or
        /// malformed string throws UriFormatException; both reach the catch and show the
        /// invalid-URL alert. Errors thrown by OpenBrowser are caught the same way.
        /// </summary>
        public Command WebsiteCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Uri uri = new Uri(WebSite);
                        await OpenBrowser(uri);
                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert(AppResources.LblAlertUrlNotValid, AppResources.LblAlertWarning, "OK");
                    }

                });
            }
        }

        /// <summary>
        /// An empty or null number does nothing, and any dialer failure, including unsupported
        /// hardware, is swallowed without feedback.
        /// </summary>
        public Command PhoneNumberCommand
        {
            get
            {
                return new Command(() =>
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(PhoneNumber))
                        {
                           PhoneDialer.Open(PhoneNumber);
                        }
                    }
                    catch (FeatureNotSupportedException)
                    {
                    }
                    catch (Exception)
                    {
                    }

                });
            }
        }

        /// <summary>
        /// Same flow as WebsiteCommand: Uri parsing or browser errors both end in the invalid-URL
        /// alert.
        /// </summary>
        public Command TripadvisorCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Uri uri = new Uri(TripadvisorLink);
                        await OpenBrowser(uri);
                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert(AppResources.LblAlertUrlNotValid, AppResources.LblAlertWarning, "OK");
                    }


                });
            }

        }

        /// <summary>
        /// Same flow as WebsiteCommand, applied to DeliveryLink.
        /// </summary>
        public Command DeliveryLinkCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Uri uri = new Uri(DeliveryLink);
                        await OpenBrowser(uri);
                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert(AppResources.LblAlertUrlNotValid, AppResources.LblAlertWarning, "OK");
                    }


                });
            }

        }


        /// <summary>
        /// MapStyle is prepared here so it already exists when the page binds, before Init supplies
        /// any data.
        /// </summary>
        public RestaurantDetailPageModel()
        {
            MapStyle = LoadMapStyle();

        }
        /// <summary>
        /// Only a RestaurantDetailsResponseModel fills the page; a null or any other initData
        /// leaves every property at its default and currentItem null.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData != null)
            {
                switch (initData)
                {
                    case RestaurantDetailsResponseModel restaurantDetailsResponse:
                        FillLabels(restaurantDetailsResponse);
                        break;
                }
            }

        }

        /// <summary>
        /// Requires FillLabels to have set currentItem and Latitude/Longitude, and Map to be
        /// assigned; otherwise the first dereference throws. Adds one pin each call, so calling it
        /// twice leaves two pins.
        /// </summary>
        public void SetMapPins()
        {
            BitmapDescriptor iconPosition = null;
            // Checks run in priority order: gold membership wins over certifications. For example,
            // GoldMember false, FoeCertification 2 and FosCertification 0 skips the gold and
            // double branches and picks earth.png. With no gold and both levels at zero, Icon
            // stays null.
            if (currentItem.GoldMember)
            {
                iconPosition = BitmapDescriptorFactory.FromBundle("goldpin.png");
            }
            else if (currentItem.FoeCertification > 0 && currentItem.FosCertification > 0)
            {
                iconPosition = BitmapDescriptorFactory.FromBundle("double.png");
            }

            else if (currentItem.FoeCertification > 0)
            {
                iconPosition = BitmapDescriptorFactory.FromBundle("earth.png");
            }
            else if (currentItem.FosCertification > 0)
            {
                iconPosition = BitmapDescriptorFactory.FromBundle("sea.png");
            }



            // Uses the bound Latitude and Longitude, which FillLabels copied from the same
            // response as currentItem.
            Position position = new Position(this.Latitude, this.Longitude);
            Pin pin = new Pin { Position = position, Label = "", Icon = iconPosition };
            this.Map.Pins.Add(pin);



        }

        /// <summary>
        /// Any exception is caught and ignored, so properties assigned before the failure keep
        /// their new values and later ones keep their old values.
        /// </summary>
        private void FillLabels(RestaurantDetailsResponseModel restaurantDetailsResponseModel)
        {
            try
            {
                // A favourite counts as saved when the local store holds a
                // RestaurantListFavouriteModel with the same Id; FirstOrDefault returns null when
                // none matches.
                RestaurantListFavouriteModel fav = realmInstance.All<RestaurantListFavouriteModel>().Where(d => d.Id == restaurantDetailsResponseModel.Id).FirstOrDefault();
                ImgSource = restaurantDetailsResponseModel.ImageFirst;
                Name = restaurantDetailsResponseModel.Name;
              
                Address = restaurantDetailsResponseModel.Address;

                
                Distance = restaurantDetailsResponseModel.Distance;
                IsDistanceVisible = !string.IsNullOrEmpty(Distance);
                FOSCertificationNumber = restaurantDetailsResponseModel.FosCertification;
                FOECertificationNumber = restaurantDetailsResponseModel.FoeCertification;
                // Italian text is chosen only when the stored language equals the Italian key;
                // every other language gets the English description.
                if (GetLanguage() == GlobalConstants.PREFERENCES_LANGUAGE_KEY_ITA)
                    Description = restaurantDetailsResponseModel.DescIta;
                else
                    Description = restaurantDetailsResponseModel.DescEng;
               
                PhoneNumber = restaurantDetailsResponseModel.PhoneNumber;
                WebSite = restaurantDetailsResponseModel.Website;
                IsWebsiteVisible = !string.IsNullOrEmpty(WebSite);
                TripadvisorLink = restaurantDetailsResponseModel.TripadvisorLink;
                IsTripAdvVisible = !string.IsNullOrEmpty(TripadvisorLink);
                DeliveryLink = restaurantDetailsResponseModel.DeliveryLink;
                IsDeliveryLinkVisible = !string.IsNullOrEmpty(DeliveryLink);
                IsPhoneNumberVisible = !string.IsNullOrEmpty(PhoneNumber);
                IsGold = restaurantDetailsResponseModel.GoldMember;
                Latitude = restaurantDetailsResponseModel.Latitude;
                Longitude = restaurantDetailsResponseModel.Longitude;
                id = restaurantDetailsResponseModel.Id;
               
                // Setting this also updates the favourites icon through the setter.
                IsInFavourites = fav != null;
               
               
                // The carousel is built before currentItem is stored, so an exception here leaves
                // currentItem unset and SetMapPins unable to run.
                FillCarousel(restaurantDetailsResponseModel);
                currentItem = restaurantDetailsResponseModel;
                LblTitlePage = restaurantDetailsResponseModel.Name;

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Adds one image view for each non-empty image URL, in order from first to fifth, skipping
        /// blanks without leaving gaps. For example, with only ImageFirst and ImageThird set, the
        /// result holds two views, at positions 0 and 1.
        /// </summary>
        private void FillCarousel(RestaurantDetailsResponseModel restaurantDetailsResponseModel)
        {
            // Built off to the side and assigned at the end, so the bound carousel sees one
            // complete collection.
            ObservableCollection<View> result = new ObservableCollection<View>();
            if (!string.IsNullOrEmpty(restaurantDetailsResponseModel.ImageFirst))
            {
                CachedImage cachedImage = new CachedImage() { Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = restaurantDetailsResponseModel.ImageFirst };
                result.Add(cachedImage);
            }
            if (!string.IsNullOrEmpty(restaurantDetailsResponseModel.ImageSecond))
            {
                CachedImage cachedImage = new CachedImage() { Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = restaurantDetailsResponseModel.ImageSecond };
                result.Add(cachedImage);
            }
            if (!string.IsNullOrEmpty(restaurantDetailsResponseModel.ImageThird))
            {
                CachedImage cachedImage = new CachedImage() { Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = restaurantDetailsResponseModel.ImageThird };
                result.Add(cachedImage);
            }
            if (!string.IsNullOrEmpty(restaurantDetailsResponseModel.ImageFourth))
            {
                CachedImage cachedImage = new CachedImage() { Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = restaurantDetailsResponseModel.ImageFourth };
                result.Add(cachedImage);
            }
            if (!string.IsNullOrEmpty(restaurantDetailsResponseModel.ImageFifth))
            {
                CachedImage cachedImage = new CachedImage() { Aspect = Aspect.AspectFill, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Source = restaurantDetailsResponseModel.ImageFifth };
                result.Add(cachedImage);
            }
            // With no images at all, an empty collection is still assigned, replacing any previous
            // one.
            CarouselViewSource = result;

        }
    }
}
