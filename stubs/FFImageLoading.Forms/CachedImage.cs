/* Stand-in for FFImageLoading.Forms' CachedImage: an Image (the device does the caching, so the
   cache settings are only kept). */
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan? CacheDuration { get; set; }

        public FFImageLoading.Cache.CacheType? CacheType { get; set; }

        public bool DownsampleToViewSize { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All
    }
}
