/*
 * Test harness: starts the stand-in server in process, gives the device an empty data folder and
 * its settings, starts App on the headless platform, and drives it on its main thread as a user's
 * taps do. What the app printed (device stand-ins, alerts, errors on the main thread) is captured.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using FreshMvvm;
using HeadlessForms;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using SustainableRestaurants.Pages;
using SustainableRestaurants.Pages.UserControls.PlacesSearchBar;
using SustainableRestaurants.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SustainableRestaurants.Tests
{
    public sealed class AppSession : IDisposable
    {
        public const string Milano = "45.4642,9.19";

        private static readonly StringWriter output = new StringWriter();
        private static readonly TextWriter syncOutput = TextWriter.Synchronized(output);
        private readonly WebApplication server;
        private int outputStart;

        public string Url { get; }
        public string DataDir { get; }
        public App App { get; private set; }

        static AppSession()
        {
            Console.SetOut(syncOutput);
            Console.SetError(syncOutput);
            HeadlessPlatform.Init();
        }

        private AppSession(WebApplication server, string dataDir)
        {
            this.server = server;
            Url = server.Urls.First();
            DataDir = dataDir;
            GlobalSetting.Instance.BaseEndpoint = Url;
            Places.BaseUrl = Url;
        }

        /// <summary>
        /// A device with an empty data folder (left in place: the page models of earlier Apps keep
        /// their Realm files there);  the tutorial is marked as seen unless asked for.
        /// </summary>
        public static async Task<AppSession> Start(string location = Milano, bool network = true, bool tutorial = false, string language = "it")
        {
            var server = BackendServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await server.StartAsync();
            var dataDir = Path.Combine(Path.GetTempPath(), "sr-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("SR_DATA_DIR", dataDir);
            Environment.SetEnvironmentVariable("SR_LOCATION", location);
            Environment.SetEnvironmentVariable("SR_NETWORK", network ? null : "none");
            if (!tutorial)
                Preferences.Set(GlobalConstants.TUTORIAL_PREFERENCES, false);
            Preferences.Set(GlobalConstants.PREFERENCES_LANGUAGE_KEY, language);
            var session = new AppSession(server, dataDir);
            session.Launch();
            return session;
        }

        /// <summary>
        /// Starts a new App on the same device, as a restart does.
        /// </summary>
        public void Launch()
        {
            StopTimers();
            outputStart = Output().Length;
            Ui(() =>
            {
                App = new App();
                HeadlessPlatform.Start(App);
            });
        }

        public static void Ui(Action action) => HeadlessPlatform.Invoke(action);

        public static T Ui<T>(Func<T> func) => HeadlessPlatform.Invoke(func);

        /// <summary>
        /// What the app printed since this App started.
        /// </summary>
        public string Printed => Output().Substring(outputStart);

        private static string Output()
        {
            lock (syncOutput)
            {
                return output.ToString();
            }
        }

        public async Task Until(Func<bool> condition, string what)
        {
            for (var i = 0; i < 200; i++)
            {
                if (Ui(condition))
                    return;
                await Task.Delay(50);
            }
            throw new TimeoutException("Timed out waiting for: " + what + "\n" + Printed);
        }

        public Page Top => Ui(() => ((NavigationPage)App.MainPage).CurrentPage);

        public TabbedPage Tabs => (TabbedPage)Ui(() => ((NavigationPage)App.MainPage).RootPage);

        /// <summary>
        /// The page model of the tab whose page is TPage, after selecting that tab.
        /// </summary>
        public T Tab<T>() where T : FreshBasePageModel
        {
            return Ui(() =>
            {
                var page = Tabs.Children.First(p => p.BindingContext is T);
                Tabs.CurrentPage = page;
                return (T)page.BindingContext;
            });
        }

        public T TopModel<T>() => (T)Ui(() => Top.BindingContext);

        /// <summary>
        /// Opens the app at its home tab and waits for the nearby list.
        /// </summary>
        public async Task<PageModels.RestaurantListPageModel> Home()
        {
            await Until(() => App.MainPage is NavigationPage nav && nav.RootPage is TabRootPage, "the tab root");
            var home = Tab<PageModels.RestaurantListPageModel>();
            await Until(() => home.RestaurantsItemsSource.Count > 0, "the nearby list");
            return home;
        }

        /// <summary>
        /// The focus a tap on a bar gives, as the device's renderer reports it.
        /// </summary>
        public static void Focus(VisualElement element)
        {
            Ui(() => ((IVisualElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true));
        }

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            return Ui(() => Descendants(root).OfType<T>().FirstOrDefault(e => match == null || match(e)));
        }

        private static System.Collections.Generic.IEnumerable<Element> Descendants(Element root)
        {
            return new[] { root }.Concat(root.LogicalChildren.SelectMany(Descendants));
        }

        /// <summary>
        /// The device record the server holds for this device.
        /// </summary>
        public async Task<JObject> ServerDevice()
        {
            using (var client = new HttpClient())
            {
                var token = JObject.Parse(await (await client.PostAsync(Url + "/api/v1/oauth/token", Json(new JObject { ["grant_type"] = "client_credentials" }))).Content.ReadAsStringAsync());
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", (string)token["access_token"]);
                var deviceId = await SecureStorage.GetAsync(GlobalConstants.SECURE_STORAGE_DEVICE_ID_KEY);
                var reply = await client.PostAsync(Url + "/api/v1/device/me", Json(new JObject { ["device_id"] = deviceId }));
                return JObject.Parse(await reply.Content.ReadAsStringAsync());
            }
        }

        private static StringContent Json(JObject body) => new StringContent(body.ToString(), System.Text.Encoding.UTF8, "application/json");

        /// <summary>
        /// The home page model's 10 s location timer would go on after its App is gone.
        /// </summary>
        private void StopTimers()
        {
            var home = App == null ? null : Ui(() => Descendants(App.MainPage).OfType<Page>().Select(p => p.BindingContext).OfType<PageModels.RestaurantListPageModel>().FirstOrDefault());
            var timer = home == null ? null : (System.Timers.Timer)typeof(PageModels.RestaurantListPageModel).GetField("timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(home);
            timer?.Stop();
        }

        public void Dispose()
        {
            StopTimers();
            server.StopAsync().Wait();
        }
    }
}
