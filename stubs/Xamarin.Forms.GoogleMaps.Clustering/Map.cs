/* Stand-in for Xamarin.Forms.GoogleMaps' Map: the bindable properties the app sets, its pins, the
   visible region and the CameraIdled and SelectedPinChanged events the device raises. */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public static readonly BindableProperty MapStyleProperty =
            BindableProperty.Create(nameof(MapStyle), typeof(MapStyle), typeof(Map));

        public static readonly BindableProperty MyLocationEnabledProperty =
            BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        private Pin _selectedPin;

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public event EventHandler<SelectedPinChangedEventArgs> SelectedPinChanged;

        public MapStyle MapStyle
        {
            get => (MapStyle)GetValue(MapStyleProperty);
            set => SetValue(MapStyleProperty, value);
        }

        public bool MyLocationEnabled
        {
            get => (bool)GetValue(MyLocationEnabledProperty);
            set => SetValue(MyLocationEnabledProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public UiSettings UiSettings { get; } = new UiSettings();

        public MapSpan VisibleRegion { get; private set; }

        /// <summary>The pin the user tapped; setting it raises SelectedPinChanged as a tap does.</summary>
        public Pin SelectedPin
        {
            get => _selectedPin;
            set
            {
                if (_selectedPin != value)
                {
                    _selectedPin = value;
                    SelectedPinChanged?.Invoke(this, new SelectedPinChangedEventArgs(value));
                }
            }
        }

        /// <summary>Moves the camera to the span, then raises CameraIdled as the device does when it stops.</summary>
        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            VisibleRegion = mapSpan;
            // The event fires at once, before this method returns, and its position holds only the
            // centre; on the device it comes when the camera stops, and its position also has
            // zoom, bearing and tilt.
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(new CameraPosition(mapSpan.Center)));
        }
    }

    public class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;
    }

    public class CameraPosition
    {
        public CameraPosition(Position target)
        {
            Target = target;
        }

        public Position Target { get; }
    }

    public class CameraIdledEventArgs : EventArgs
    {
        public CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }

    public class SelectedPinChangedEventArgs : EventArgs
    {
        public SelectedPinChangedEventArgs(Pin selectedPin)
        {
            SelectedPin = selectedPin;
        }

        public Pin SelectedPin { get; }
    }
}
