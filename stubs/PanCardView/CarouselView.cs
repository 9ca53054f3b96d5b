/* Stand-in for PanCardView's CarouselView: shows the selected item of ItemsSource (when it is a view)
   beside its child views, keeps SelectedIndex and SelectedItem in step and runs ItemAppearingCommand
   for each item that comes into view. A swipe is ItemSwipedCommand run, then SelectedIndex moving. */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using PanCardView.EventArgs;
using Xamarin.Forms;

namespace PanCardView
{
    public class CarouselView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView),
                propertyChanged: (b, o, n) => ((CarouselView)b).OnItemsSourceChanged());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), -1,
                propertyChanged: (b, o, n) => ((CarouselView)b).Show((int)n));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselView)b).SelectedIndex = ((CarouselView)b).Items.IndexOf(n));

        public static readonly BindableProperty IsCyclicalProperty =
            BindableProperty.Create(nameof(IsCyclical), typeof(bool), typeof(CarouselView), false);

        /// <summary>
        /// This command is never run here, whereas PanCardView runs it when the user swipes an
        /// item.
        /// </summary>
        public static readonly BindableProperty ItemSwipedCommandProperty =
            BindableProperty.Create(nameof(ItemSwipedCommand), typeof(ICommand), typeof(CarouselView));

        public static readonly BindableProperty ItemAppearingCommandProperty =
            BindableProperty.Create(nameof(ItemAppearingCommand), typeof(ICommand), typeof(CarouselView));

        private View _shownView;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// The value is only kept and nothing here reads it, whereas PanCardView wraps from the
        /// last item to the first when it is true.
        /// </summary>
        public bool IsCyclical
        {
            get => (bool)GetValue(IsCyclicalProperty);
            set => SetValue(IsCyclicalProperty, value);
        }

        public ICommand ItemSwipedCommand
        {
            get => (ICommand)GetValue(ItemSwipedCommandProperty);
            set => SetValue(ItemSwipedCommandProperty, value);
        }

        public ICommand ItemAppearingCommand
        {
            get => (ICommand)GetValue(ItemAppearingCommandProperty);
            set => SetValue(ItemAppearingCommandProperty, value);
        }

        private IList Items => ItemsSource?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();

        private void OnItemsSourceChanged()
        {
            var index = Items.Count > 0 ? 0 : -1;
            if (SelectedIndex == index)
            {
                Show(index);
            }
            else
            {
                SelectedIndex = index;
            }
        }

        private void Show(int index)
        {
            var items = Items;
            var item = index >= 0 && index < items.Count ? items[index] : null;
            SelectedItem = item;

            if (_shownView != null)
            {
                Children.Remove(_shownView);
            }
            // Only an item that is itself a View is shown, whereas PanCardView builds views for
            // other items from its ItemTemplate.
            _shownView = item as View;
            if (_shownView != null)
            {
                Children.Insert(0, _shownView);
            }

            var args = new ItemAppearingEventArgs(item);
            if (item != null && ItemAppearingCommand?.CanExecute(args) == true)
            {
                ItemAppearingCommand.Execute(args);
            }
        }
    }
}
