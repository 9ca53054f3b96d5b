/* Stand-in for Microsoft.AppCenter: a plain stand-in for the reporting service that prints which
   services were started. */
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            Console.WriteLine("[appcenter] started: " + string.Join(", ", services.Select(service => service.Name)));
    }
}
