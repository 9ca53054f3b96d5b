/* Stand-in for Acr.UserDialogs: a plain stand-in for the device's dialogs that prints one line per
   call to the console. */
using System;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);

        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();
    }

    internal class ConsoleUserDialogs : IUserDialogs
    {
        public void Alert(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[alert] {title}: {message}");
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            // The title and mask type are dropped, while the library shows the title in its
            // loading dialog.
            Console.WriteLine("[loading] show");
        }

        public void HideLoading()
        {
            Console.WriteLine("[loading] hide");
        }
    }
}
