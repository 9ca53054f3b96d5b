/*
 * Exposes commands for the about page: one pushes the legend page through FreshMvvm navigation,
 * and two open fixed certification websites through OpenBrowser. Each getter builds a new Command
 * every time it is read. If building the Uri or opening it throws, the exception is caught and the
 * user sees a translated warning alert, so no error leaves the command.
 */
using System;
using FreshMvvm;
using Xamarin.Forms;
using SustainableRestaurants.PageModels.BasePageModels;
using SustainableRestaurants.Models;
using SustainableRestaurants.Services;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SustainableRestaurants.Resx;

namespace SustainableRestaurants.PageModels
{
    public class AboutUsPageModel : BasePageModel
    {
        public Command LegendCommand
        {
            get
            {
                return
                    new Command(() => 
                    {
                    CoreMethods.PushPageModel<LegendPageModel>();
                    });
            }
        }

        public Command FosLinkCommand
        {
            get
            {
                return
                    new Command(async() =>
                    {
                        // The catch is needed because the async Command lambda is async void, so
                        // any unhandled exception would go to the synchronization context instead
                        // of to a caller.
                        try
                    {
                        var uri = new Uri("https://sea-certification.example");
                        await OpenBrowser(uri);
                    }
                    catch (Exception)
                    {
                            UserDialogs.Instance.Alert(AppResources.LblAlertUrlNotValid, AppResources.LblAlertWarning, "OK");
                            return;
                    }
                    
                    });
            }
        }

        public Command FoeLinkCommand
        {
            get
            {
                return
                    new Command(async () =>
                    {
                        try
                    {
                        var uri = new Uri("https://www.earth-certification.example");
                        await OpenBrowser(uri);
                    }
                    catch (Exception)
                    {
                            UserDialogs.Instance.Alert(AppResources.LblAlertUrlNotValid, AppResources.LblAlertWarning, "OK");
                            return;
                    }

                    });
            }
        }
    }
}
