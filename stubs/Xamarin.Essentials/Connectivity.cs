/* Stand-in for Xamarin.Essentials' Connectivity: a plain stand-in for the device that reports no
   network when SR_NETWORK=none, otherwise Internet. */
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            string.Equals(Environment.GetEnvironmentVariable("SR_NETWORK"), "none", StringComparison.OrdinalIgnoreCase)
                ? NetworkAccess.None
                : NetworkAccess.Internet;
    }
}
