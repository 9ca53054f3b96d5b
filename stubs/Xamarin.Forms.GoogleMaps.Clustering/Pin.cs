/* Stand-in for Xamarin.Forms.GoogleMaps' Pin, Position, MapSpan, Distance, BitmapDescriptor(Factory)
   and MapStyle: plain values the map keeps. */
namespace Xamarin.Forms.GoogleMaps
{
    public class Pin
    {
        public Position Position { get; set; }

        public string Label { get; set; }

        public BitmapDescriptor Icon { get; set; }

        public object Tag { get; set; }
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        public static Distance FromMeters(double meters)
        {
            // The meters are dropped, so every Distance here is the same empty value and
            // FromCenterAndRadius keeps only the centre, unlike Xamarin.Forms.GoogleMaps, which
            // keeps the radius.
            return new Distance();
        }
    }

    public class MapSpan
    {
        private MapSpan(Position center)
        {
            Center = center;
        }

        public Position Center { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center);
        }
    }

    public class BitmapDescriptor
    {
        internal BitmapDescriptor(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName)
        {
            return new BitmapDescriptor(bundleName);
        }
    }

    public class MapStyle
    {
        public static MapStyle FromJson(string json)
        {
            return new MapStyle();
        }
    }
}
