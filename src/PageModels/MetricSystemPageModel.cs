/*
 * Lets the user choose between kilometres and miles and saves the choice both on the server and in
 * Preferences. The constructor marks the stored unit from GetUseMiles and copies it into
 * actualUseMiles, which taps then change. Nothing is persisted until SaveCommand runs. SaveCommand
 * sends the device info with the pending unit, writes the preference only when the service returns
 * a response, and pops the page with that response passed back.
 */
using FreshMvvm;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Utils;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// MetricSystem PageModels
    /// </summary>
    public class MetricSystemPageModel : BasePageModel
    {
        private ObservableCollection<LMSModel> _listItemsSource;
        private LMSModel _listSelectedItem;
        private readonly IUserService _userService;
        /// <summary>
        /// Holds the pending choice until SaveCommand. It starts as the stored unit, so saving without
        /// a tap keeps the marked unit.
        /// </summary>
        private bool actualUseMiles;

        public MetricSystemPageModel(IUserService userService)
        {
            _userService = userService;
            ListItemsSource = new ObservableCollection<LMSModel>();
            LMSModel modelKm = new LMSModel
            {
                Id = 0,
                Title = "Km"
            };
            ListItemsSource.Add(modelKm);
            LMSModel modelMiles = new LMSModel
            {
                Id = 1,
                Title = "Miles"
            };
            ListItemsSource.Add(modelMiles);
            actualUseMiles = GetUseMiles();
            if (actualUseMiles)
            {
                modelKm.IsSelected = false;
                modelMiles.IsSelected = true;
            }
            else
            {
                modelKm.IsSelected = true;
                modelMiles.IsSelected = false;
            }
        }

        public ObservableCollection<LMSModel> ListItemsSource
        {
            get => _listItemsSource;
            set
            {
                _listItemsSource = value;
                RaisePropertyChanged();
            }
        }

        public LMSModel ListSelectedItem
        {
            get => _listSelectedItem;
            set
            {
                _listSelectedItem = value;

                // The unit is decided by title: "Miles" selects miles, and any other non-null
                // title, which here can only be "Km", selects kilometres. A null value leaves the
                // pending choice unchanged.
                if (value != null && value.Title == "Miles")
                {
                    actualUseMiles = true;
                }
                else if (value != null && value.Title != "Miles")
                {
                    actualUseMiles = false;
                }

                if (value != null)
                {
                    ListSelectedItemCommand.Execute(value);
                    _listSelectedItem = null;
                }
            }
        }

        public Command<LMSModel> ListSelectedItemCommand
        {
            get
            {
                // Raising ListSelectedItem after sending the tapped entry makes the bound list
                // read the cleared null value.
                return new Command<LMSModel>(s =>
                {
                    //Send message
                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_METRIC_SYSTEM_SELECTED, s);
                    RaisePropertyChanged(nameof(ListSelectedItem));
                });
            }
        }

        public Command SaveCommand
        {
            get
            {
                return new Command(async () =>
                {
                    UpdateDeviceInfoModel req = new UpdateDeviceInfoModel()
                    {
                        DeviceId = await GetDeviceIdAsync(),
                        Notification = GetUseNotifications(),
                        Miles = actualUseMiles
                    };
                    var response = await _userService.UpdateDeviceInfoAsync(req, await GetLocalAccessToken(), GetUserID());
                    if (response != null)
                    {
                        // The choice is stored as lowercase text, so true becomes "true". A null
                        // response leaves the old preference in place, but the page still closes.
                        Preferences.Set(GlobalConstants.PREFERENCES_USE_MILES, actualUseMiles.ToString().ToLowerInvariant());
                    }
                    await CoreMethods.PopPageModel(response, false, true);
                });
            }
        }

        public Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Closes the page without saving, so any pending actualUseMiles choice is
                    // dropped.
                    CoreMethods.PopPageModel(false, true);
                });
            }
        }
    }
}
