/*
 * Modal popup that shows the translated default message from its markup, or text passed to the
 * constructor, and closes when its button is tapped.
 */
using System;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace SustainableRestaurants.Pages.PopupPages
{
    public partial class GeneralPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public GeneralPopup()
        {
            InitializeComponent();
        }

        public GeneralPopup(string text)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates lblText.
            lblText.Text = text;
        }

        void Btn_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.PopAsync());
        }
    }
}
