/* Stand-in for Plugin.Geolocator: a plain stand-in for the device's GPS, available and enabled when
   SR_LOCATION gives it a fix. */
using System;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static IGeolocator Current { get; } = new DeviceGeolocator();
    }

    class DeviceGeolocator : IGeolocator
    {
        public bool IsGeolocationAvailable => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SR_LOCATION"));

        public bool IsGeolocationEnabled => IsGeolocationAvailable;

        public bool IsListening { get; private set; }

        public double DesiredAccuracy { get; set; }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            // Only records whether GPS is enabled; interval, distance and settings are ignored,
            // and no positions follow, unlike the plugin, which delivers them through
            // PositionChanged.
            IsListening = IsGeolocationEnabled;
            return Task.FromResult(IsListening);
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        bool IsListening { get; }

        double DesiredAccuracy { get; set; }

        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
    }

    public class ListenerSettings
    {
        public bool AllowBackgroundUpdates { get; set; }

        public ActivityType ActivityType { get; set; }

        public bool PauseLocationUpdatesAutomatically { get; set; }
    }

    public enum ActivityType
    {
        Fitness
    }
}
