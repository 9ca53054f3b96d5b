/* Stand-in for Rg.Plugins.Popup's PopupNavigation: a stack of popup pages shown above the app; a
   pushed page joins the application and appears, a popped one disappears and leaves it. */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    internal class PopupStackNavigation : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            var page = _stack.Last();
            _stack.RemoveAt(_stack.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
