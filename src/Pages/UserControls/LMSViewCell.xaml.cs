/*
 * A list cell that shows a selection mark for one option. When its binding context changes, it
 * copies the bound LMSModel into its own currentModel. While the cell is visible, it listens for
 * selection messages from the languages and metric-system page models and toggles imgSelected. Of
 * the subscribed cells, only the one whose Id matches the sent model stays marked. Subscriptions
 * are dropped when the cell disappears or its binding context becomes null.
 */
using SustainableRestaurants.Models.LocalModels;
using SustainableRestaurants.PageModels;
using SustainableRestaurants.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SustainableRestaurants.Pages.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LMSViewCell : ViewCell
    {
        /// <summary>
        /// A separate instance from the bound object, so toggling IsSelected here changes only this
        /// copy, not the list's model.
        /// </summary>
        LMSModel currentModel = new LMSModel();

        public LMSViewCell()
        {
            InitializeComponent();            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The subscription uses this cell as subscriber and lasts until OnDisappearing or a
            // null binding context removes it.
            MessagingCenter.Subscribe<LanguagesPageModel, LMSModel>(this, GlobalConstants.MESSAGE_LANGUAGE_SELECTED, (obj, s) =>
           {
               // Example: a message carrying Id 3 shows the mark on the cell holding Id 3 and
               // hides it on every other subscribed cell. A match that is already selected is left
               // as it is.
               if (currentModel.Id == s.Id)
               {
                   if (!currentModel.IsSelected)
                   {
                       imgSelected.IsVisible = true;
                       currentModel.IsSelected = true;
                   }
               }
               else
               {
                   imgSelected.IsVisible = false;
                   currentModel.IsSelected = false;
               }
           });

            // The same toggling for the metric-system list; only messages sent by
            // MetricSystemPageModel reach this handler.
            MessagingCenter.Subscribe<MetricSystemPageModel, LMSModel>(this, GlobalConstants.MESSAGE_METRIC_SYSTEM_SELECTED, (obj, s) =>
            {
                if (currentModel.Id == s.Id)
                {
                    if (!currentModel.IsSelected)
                    {
                        imgSelected.IsVisible = true;
                        currentModel.IsSelected = true;
                    }
                }
                else
                {
                    imgSelected.IsVisible = false;
                    currentModel.IsSelected = false;
                }
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<LanguagesPageModel, LMSModel>(this, GlobalConstants.MESSAGE_LANGUAGE_SELECTED);
            MessagingCenter.Unsubscribe<MetricSystemPageModel, LMSModel>(this, GlobalConstants.MESSAGE_METRIC_SYSTEM_SELECTED);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // With a null context there is no model to compare Ids against, so both listeners are
            // removed here as well.
            if (BindingContext == null)
            {
                MessagingCenter.Unsubscribe<LanguagesPageModel, LMSModel>(this, GlobalConstants.MESSAGE_LANGUAGE_SELECTED);
                MessagingCenter.Unsubscribe<MetricSystemPageModel, LMSModel>(this, GlobalConstants.MESSAGE_METRIC_SYSTEM_SELECTED);
            }
            else if (BindingContext is LMSModel)
            {
                // Only Id, IsSelected and Title are copied. A context of another type leaves
                // currentModel unchanged.
                var selectedModel = (LMSModel)BindingContext;
                if (selectedModel != null)
                {
                    currentModel.Id = selectedModel.Id;
                    currentModel.IsSelected = selectedModel.IsSelected;
                    currentModel.Title = selectedModel.Title;
                }
            }
        }
    }
}
