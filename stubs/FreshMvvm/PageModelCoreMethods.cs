/* Stand-in for FreshMvvm's IPageModelCoreMethods: page model navigation on the NavigationPage that
   holds the calling model's page, and alerts through that page. */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);

        Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel;

        Task PopPageModel(bool modal = false, bool animate = true);

        Task PopPageModel(object data, bool modal = false, bool animate = true);
    }

    public class PageModelCoreMethods : IPageModelCoreMethods
    {
        private readonly FreshBasePageModel _pageModel;

        public PageModelCoreMethods(FreshBasePageModel pageModel)
        {
            _pageModel = pageModel;
        }

        private INavigation Navigation
        {
            get
            {
                Element element = _pageModel.CurrentPage;
                while (element != null && !(element is NavigationPage))
                {
                    element = element.Parent;
                }
                return ((Page)element ?? Application.Current.MainPage).Navigation;
            }
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return _pageModel.CurrentPage.DisplayAlert(title, message, cancel);
        }

        public Task PushPageModel<T>(object data = null, bool modal = false, bool animate = true) where T : FreshBasePageModel
        {
            var page = FreshPageModelResolver.Resolve<T>(data, _pageModel);
            // modal is ignored here and in both pops, so pages always go on and off the navigation
            // stack, whereas FreshMvvm uses the modal stack when modal is true.
            return Navigation.PushAsync(page, animate);
        }

        public Task PopPageModel(bool modal = false, bool animate = true)
        {
            return Navigation.PopAsync(animate);
        }

        public async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            await PopPageModel(modal, animate);
            _pageModel.PreviousPageModel?.ReverseInit(data);
        }
    }
}
