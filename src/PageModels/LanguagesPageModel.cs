/*
 * Lets the user pick Italian or English, then applies and stores that choice on save. The
 * constructor builds the two list entries and marks the stored language through SetUpLanguage. A
 * tap goes through ListSelectedItem, which records the chosen title and sends a message carrying
 * the tapped entry. Nothing is stored until SaveCommand, which writes the preference, switches the
 * default cultures, reports the language to the user service and closes the page. BackCommand
 * closes the page without saving.
 */
using FreshMvvm;
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Resx;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Utils;
using System.Collections.ObjectModel;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Languages PageModels
    /// </summary>
    public class LanguagesPageModel : BasePageModel
    {
        private ObservableCollection<LMSModel> _listItemsSource;
        private LMSModel _listSelectedItem;
        /// <summary>
        /// Holds the localized title of the pending choice. SaveCommand compares it with the
        /// AppResources titles to decide which language to apply.
        /// </summary>
        private string _selectedLanguage;
        private readonly IUserService _userService;

        public LanguagesPageModel(IUserService userService)
        {
            _userService = userService;
            ListItemsSource = new ObservableCollection<LMSModel>();
            // Ids 0 and 1 only tell the entries apart. The language is recognised later by Title,
            // not by Id.
            LMSModel modelIt = new LMSModel
            {
                Id = 0,
                Title = AppResources.LblLanguageIta
            };
            ListItemsSource.Add(modelIt);
            LMSModel modelEn = new LMSModel
            {
                Id = 1,
                Title = AppResources.LblLanguageEng
            };
            ListItemsSource.Add(modelEn);
            SetUpLanguage(modelIt, modelEn);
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
            // A tap first records the title, then sends the entry through ListSelectedItemCommand,
            // then clears the field so the same row can be tapped again.
            set
            {
                _listSelectedItem = value;
                if (value != null)
                {
                    _selectedLanguage = value.Title;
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
                // Raising ListSelectedItem after the message makes the bound list read the cleared
                // null value.
                return new Command<LMSModel>((s) =>
                {
                    //Send message
                    MessagingCenter.Send(this, GlobalConstants.MESSAGE_LANGUAGE_SELECTED, s);
                    RaisePropertyChanged(nameof(ListSelectedItem));
                });
            }
        }

        public Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                   CoreMethods.PopPageModel(false, true);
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
                        Miles = GetUseMiles()
                    };
                    // If _selectedLanguage matches neither title, no preference or culture changes
                    // and req.Language stays unset, but the request is still sent and the page
                    // still closes.
                    if (_selectedLanguage == AppResources.LblLanguageIta)
                    {
                        Preferences.Remove(GlobalConstants.PREFERENCES_LANGUAGE_KEY); Preferences.Set(GlobalConstants.PREFERENCES_LANGUAGE_KEY, GlobalConstants.PREFERENCES_LANGUAGE_KEY_ITA);
                        req.Language = "it";
                        ResourceLoader.Instance.Invalidate(new CultureInfo("it"));
                        // The default thread cultures apply to threads created afterwards; the
                        // current thread's culture is not changed by these two assignments.
                        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("it");
                        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("it");
                    }
                    else if (_selectedLanguage == AppResources.LblLanguageEng)
                    {
                        Preferences.Remove(GlobalConstants.PREFERENCES_LANGUAGE_KEY); Preferences.Set(GlobalConstants.PREFERENCES_LANGUAGE_KEY, GlobalConstants.PREFERENCES_LANGUAGE_KEY_ENG);
                        req.Language = "en";
                        ResourceLoader.Instance.Invalidate(new CultureInfo("en"));
                        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("en");
                        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en");
                    }
                    // The result is not checked. The page closes whether or not the update
                    // succeeds, and the local preference has already been written by this point.
                    await _userService.UpdateDeviceInfoAsync(req, await GetLocalAccessToken(), GetUserID());

                    await CoreMethods.PopPageModel(false, true);
                });
            }
        }

        /// <summary>
        /// Any stored value other than the Italian key leads to English. Assigning ListSelectedItem
        /// runs the selection command during construction, so a message carrying the entry is sent
        /// as well as the argument-less message that follows.
        /// </summary>
        private void SetUpLanguage(LMSModel modelIt, LMSModel modelEn)
        {
            if (GetLanguage() == GlobalConstants.PREFERENCES_LANGUAGE_KEY_ITA)
            {
                _selectedLanguage = AppResources.LblLanguageIta;
                ListSelectedItem = modelIt;
                modelIt.IsSelected = true;
                modelEn.IsSelected = false;
                MessagingCenter.Send(this, GlobalConstants.MESSAGE_LANGUAGE_SELECTED);
            }
            else
            {
                _selectedLanguage = AppResources.LblLanguageEng;
                ListSelectedItem = modelEn;
                modelIt.IsSelected = false;
                modelEn.IsSelected = true;
                MessagingCenter.Send(this, GlobalConstants.MESSAGE_LANGUAGE_SELECTED);
            }
        }
    }
}
