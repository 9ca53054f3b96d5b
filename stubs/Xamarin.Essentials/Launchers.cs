/* Stand-in for Xamarin.Essentials' Browser, PhoneDialer, Email and Share: a plain stand-in for the
   device that prints one line saying what the device would open. */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Prints any number, even a blank one, where Xamarin.Essentials throws
        /// ArgumentNullException for a null or blank number.
        /// </summary>
        public static void Open(string number) => Console.WriteLine($"[dialer] {number}");
    }

    public class EmailMessage
    {
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"[email] to {string.Join(", ", message.To)}");
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.Text} {request.Uri}".TrimEnd());
            return Task.CompletedTask;
        }
    }
}
