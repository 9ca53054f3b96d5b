/* Stand-in for Xamarin.Essentials' Geolocation: a plain stand-in for the device's GPS that reports
   the SR_LOCATION "lat,lon" fix (invariant culture), or no fix when it is unset. */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        High
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
        }

        /// <summary>
        /// Accuracy and timeout are dropped here, unlike Xamarin.Essentials, which keeps them on
        /// the request as DesiredAccuracy and Timeout.
        /// </summary>
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            string fix = Environment.GetEnvironmentVariable("SR_LOCATION");
            if (string.IsNullOrEmpty(fix))
            {
                return Task.FromResult<Location>(null);
            }
            string[] parts = fix.Split(',');
            return Task.FromResult(new Location
            {
                Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
