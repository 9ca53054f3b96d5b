/*
 * Example host: does the phone platform's part on the headless platform and starts the app against
 * the backend whose address is its argument, printing each page as it appears. Each line of its
 * standard input names a command of a page on screen (e.g. ContinueCommand), which it taps; it
 * runs until its input ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using HeadlessForms;
using SustainableRestaurants;
using SustainableRestaurants.Pages.UserControls.PlacesSearchBar;
using SustainableRestaurants.Utils;
using Xamarin.Forms;

var server = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
GlobalSetting.Instance.BaseEndpoint = server;
Places.BaseUrl = server;

HeadlessPlatform.Init();
var app = HeadlessPlatform.Invoke(() =>
{
    var created = new App();
    created.PageAppearing += (sender, page) => Console.WriteLine($"[page] {page.GetType().Name}: {page.Title}");
    HeadlessPlatform.Start(created);
    return created;
});

string line;
while ((line = Console.ReadLine()) != null)
{
    var name = line.Trim();
    HeadlessPlatform.Invoke(() =>
    {
        var command = OnScreen(app.MainPage).Select(page => page.BindingContext?.GetType().GetProperty(name)?.GetValue(page.BindingContext)).OfType<ICommand>().FirstOrDefault();
        if (command == null)
            Console.WriteLine($"[host] no command {name} on screen");
        else
            command.Execute(null);
    });
}

// The pages a user can reach without navigating: the top of a navigation stack, and every tab or
// carousel page.
static IEnumerable<Page> OnScreen(Page page) =>
    new[] { page }.Concat(page is NavigationPage navigation ? OnScreen(navigation.CurrentPage) : page.LogicalChildren.OfType<Page>().SelectMany(OnScreen));
