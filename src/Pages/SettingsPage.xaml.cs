/*
 * Code-behind for a Xamarin.Forms settings page. It keeps the bound SettingsPageModel and forwards
 * language and metric-system taps to that model's commands. Taps do nothing until a
 * SettingsPageModel is bound.
 */
using System;
using FreshMvvm;
using SustainableRestaurants.Utils;
using SustainableRestaurants.PageModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SustainableRestaurants.Pages
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Set only in OnBindingContextChanged; while it is null, both tap handlers return without
        /// acting.
        /// </summary>
        SettingsPageModel PageModel { get; set; }

        public SettingsPage()
        {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Grabs the reference to the page-model whose data was just bound.
            if (BindingContext != null)
            {
                // A non-null context of another type leaves any earlier PageModel in place.
                if (BindingContext is SettingsPageModel pageModel)
                {
                    PageModel = pageModel;
                }
            }
        }

        public void Language_Tapped(object sender, EventArgs e)
        {
            if (PageModel != null && PageModel.LanguageCommand != null)
            {
                // CanExecute is checked first so a disabled command is skipped; null is passed as
                // the parameter.
                if (PageModel.LanguageCommand.CanExecute(null))
                    PageModel.LanguageCommand.Execute(null);
            }
        }

        public void MetricSystem_Tapped(object sender, EventArgs e)
        {
            if (PageModel != null && PageModel.MetricSystemCommand != null)
            {
                if (PageModel.MetricSystemCommand.CanExecute(null))
                    PageModel.MetricSystemCommand.Execute(null);
            }
        }
    }
}
