/* Stand-in for Microsoft.AppCenter.Crashes: a plain stand-in for the reporting service that prints
   each tracked error. */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var pairs = (properties ?? new Dictionary<string, string>()).Select(pair => pair.Key + "=" + pair.Value);
            Console.WriteLine($"[crashes] {exception.GetType().FullName}: {exception.Message} {string.Join(" ", pairs)}".TrimEnd());
        }
    }
}
