/* Stand-in for FreshMvvm's FreshPageModelResolver: builds a page model through the container and
   its page by name (X.PageModels.FooPageModel -> X.Pages.FooPage), then binds them. */
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel
        {
            return Resolve<T>(initData, null);
        }

        internal static Page Resolve<T>(object initData, FreshBasePageModel previousPageModel) where T : FreshBasePageModel
        {
            var pageModel = FreshIOC.Container.Resolve<T>();
            var pageName = typeof(T).FullName.Replace("PageModel", "Page");
            var page = (Page)Activator.CreateInstance(typeof(T).Assembly.GetType(pageName, true));

            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(pageModel);
            pageModel.PreviousPageModel = previousPageModel;
            pageModel.WireEvents(page);
            // Init runs before binding: pages read the initialised model in OnBindingContextChanged.
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }
    }
}
