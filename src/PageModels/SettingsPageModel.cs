/*
 * Backs the settings page: the notification switch and unit label it binds, and commands that push
 * the language and unit pages, compose mails, open web pages or share the app. The switch state is
 * read from preferences at construction; each change is stored and then sent to the server
 * together with the current unit and language. The unit label is rebuilt from preferences at
 * construction and whenever a pushed page pops back to this one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FreshMvvm;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Services.UserServices;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SustainableRestaurants.PageModels
{
    /// <summary>
    /// Settings PageModels
    /// </summary>
    public class SettingsPageModel : BasePageModel
    {
        private readonly IUserService _userService;
        private string _lblSelectedMetricSystem;
        private bool _isSwitchToggled;

        public SettingsPageModel(IUserService userService)
        {
            _userService = userService;
            // Set on the field, not the property, so opening the page neither stores nor sends the
            // setting.
            _isSwitchToggled = GetUseNotifications();
            SetUpMetricSystem();
        }

        /// <summary>
        /// The unit shown by its title on the unit page, "Miles" or "Km".
        /// </summary>
        public string LblSelectedMetricSystem
        {
            get => _lblSelectedMetricSystem;
            set
            {
                _lblSelectedMetricSystem = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A change is stored and sent to the server with the other device settings.
        /// </summary>
        public bool IsSwitchToggled
        {
            get => _isSwitchToggled;
            set
            {
                // Equal values return early, so a binding that echoes the same value sends nothing
                // to the server.
                if (_isSwitchToggled == value)
                    return;
                _isSwitchToggled = value;
                RaisePropertyChanged();
                Preferences.Set(GlobalConstants.PREFERENCES_PUSH_NOTIFICATIONS_ACTIVE_KEY, value);
                // Not awaited: the setter returns before the server call finishes, and the
                // preference is already stored by then.
                SendNotificationSetting(value);
            }
        }

        public Command LanguageCommand
        {
            get
            {
                // Each getter builds a new Command, so a binding that reads it twice gets two
                // different objects.
                return new Command(async () => await CoreMethods.PushPageModel<LanguagesPageModel>());
            }
        }

        public Command MetricSystemCommand
        {
            get
            {
                return new Command(async () => await CoreMethods.PushPageModel<MetricSystemPageModel>());
            }
        }

        public Command SendEmailFOSCommand
        {
            get
            {
                return new Command(async () => await SendEmail("info@oceanpartner.example"));
            }
        }

        public Command SendEmailFOECommand
        {
            get
            {
                return new Command(async () => await SendEmail("info@landpartner.example"));
            }
        }

        public Command OpenBrowserFOSCommand
        {
            get
            {
                return new Command(async () => await OpenBrowser(new Uri("https://www.oceanpartner.example")));
            }
        }

        public Command OpenBrowserFOECommand
        {
            get
            {
                return new Command(async () => await OpenBrowser(new Uri("https://www.landpartner.example")));
            }
        }

        public Command ShareCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Title, text and link are fixed; the platform's share sheet picks the target.
                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Title = "Sustainable Restaurants",
                        Text = "Sustainable Restaurants",
                        Uri = "https://store.example/apps/sustainable-restaurants"
                    });
                });
            }
        }

        public Command EvaluateCommand
        {
            get
            {
                return new Command(async () => await OpenBrowser(new Uri("https://store.example/apps/sustainable-restaurants")));
            }
        }

        public Command PrivacyPolicyCommand
        {
            get
            {
                return new Command(async () => await OpenBrowser(new Uri("https://www.restaurantsbackend.example/privacy-policy")));
            }
        }

        public Command OpenBrowserSupportCommand
        {
            get
            {
                return new Command(async () => await OpenBrowser(new Uri("https://support.example")));
            }
        }

        /// <summary>
        /// The unit page hands back the server's reply when it pops.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            SetUpMetricSystem();
        }

        private void SetUpMetricSystem()
        {
            // GetUseMiles reads the stored text, so the label reflects whatever the unit page
            // stored before it popped.
            LblSelectedMetricSystem = GetUseMiles() ? "Miles" : "Km";
        }

        private async void SendNotificationSetting(bool notification)
        {
            // Miles and Language are read from preferences at send time, so the server receives
            // the full current settings with each change.
            UpdateDeviceInfoModel req = new UpdateDeviceInfoModel()
            {
                DeviceId = await GetDeviceIdAsync(),
                Notification = notification,
                Miles = GetUseMiles(),
                Language = GetLanguage()
            };
            // The token and record id come from the base class; the record id is 0 when
            // GetDeviceMeInfo never stored one.
            await _userService.UpdateDeviceInfoAsync(req, await GetLocalAccessToken(), GetUserID());
        }

        private Task SendEmail(string address)
        {
            // Only the recipient is filled; subject and body are left to the user in the mail app.
            return Email.ComposeAsync(new EmailMessage { To = new List<string> { address } });
        }
    }
}
