/* Stand-in for Microsoft.AppCenter.Analytics: a plain stand-in; the app only names it when starting
   AppCenter. */
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
