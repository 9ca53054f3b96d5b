/* Stand-in for the phone's platform renderer: runs Xamarin.Forms headless in a plain .NET process,
   with a main (UI) thread, the device services Xamarin.Forms asks for, alerts answered with their
   cancel button, and page Appearing/Disappearing sent as a renderer sends them. */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessForms
{
    public static class HeadlessPlatform
    {
        static MainThread mainThread;

        public static void Init()
        {
            if (mainThread != null)
            {
                return;
            }
            mainThread = new MainThread();
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(mainThread, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[alert] {alert.Title}: {alert.Message}");
                // The result is set before DisplayAlert returns, so awaiting it finishes at once,
                // while a device waits for a tap.
                alert.SetResult(false);
            });
        }

        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == mainThread.Thread)
            {
                return func();
            }
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                mainThread.Post(_ =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                }, null);
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public static void Start(Application app)
        {
            app.PropertyChanging += OnSwitching;
            app.PropertyChanged += OnSwitched;
            Hook(app.MainPage);
            app.SendStart();
            app.MainPage?.SendAppearing();
        }

        // Xamarin.Forms sends Appearing on to the current child of a container page by itself, but
        // nothing when the main page or a container's current page changes: a renderer does that.
        static void Hook(Element element)
        {
            if (element is Page page)
            {
                page.IsPlatformEnabled = true;
                if (page is IPageContainer<Page>)
                {
                    page.PropertyChanging -= OnSwitching;
                    page.PropertyChanging += OnSwitching;
                    page.PropertyChanged -= OnSwitched;
                    page.PropertyChanged += OnSwitched;
                }
                foreach (var child in page.LogicalChildren)
                {
                    Hook(child);
                }
            }
        }

        static void OnSwitching(object sender, PropertyChangingEventArgs e)
        {
            if (IsSwitch(sender, e.PropertyName))
            {
                Shown(sender)?.SendDisappearing();
            }
        }

        static void OnSwitched(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (IsSwitch(sender, e.PropertyName))
            {
                var page = Shown(sender);
                Hook(page);
                page?.SendAppearing();
            }
        }

        static bool IsSwitch(object sender, string property)
        {
            if (sender is Application)
            {
                return property == nameof(Application.MainPage);
            }
            if (property != "CurrentPage")
            {
                return false;
            }
            for (var page = Application.Current?.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
            {
                if (page == sender)
                {
                    return true;
                }
            }
            return false;
        }

        static Page Shown(object sender) => sender is Application app ? app.MainPage : ((IPageContainer<Page>)sender).CurrentPage;

        sealed class MainThread : SynchronizationContext
        {
            readonly BlockingCollection<(SendOrPostCallback, object)> work = new BlockingCollection<(SendOrPostCallback, object)>();
            public readonly Thread Thread;

            public MainThread()
            {
                Thread = new Thread(Run) { IsBackground = true, Name = "Main" };
                Thread.Start();
            }

            public override void Post(SendOrPostCallback d, object state) => work.Add((d, state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            void Run()
            {
                SetSynchronizationContext(this);
                foreach (var (d, state) in work.GetConsumingEnumerable())
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        // Work that throws is printed and the loop goes on, whereas an unhandled
                        // exception on a device's UI thread ends the app.
                        Console.Error.WriteLine(e);
                    }
                }
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != mainThread.Thread;

            /// <summary>
            /// Device.RuntimePlatform is always Android and the theme is always Light, whatever a
            /// device would report.
            /// </summary>
            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);

            /// <summary>
            /// Device.StartTimer throws here, and so do animations, since they ask for a ticker; a
            /// device runs both.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public string GetHash(string input) => throw new NotSupportedException();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Caption => 12,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                _ => 14,
            };

            public Color GetNamedColor(string name) => throw new NotSupportedException();

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();

            /// <summary>
            /// Opening a link only prints it, whereas a device hands it to the browser or another
            /// app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"[device] open {uri}");

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Ticker CreateTicker() => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => new Store();

            public void QuitApplication()
            {
            }
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// The dictionary is empty, so the Device.Styles keys a platform fills in, such as its
            /// body text style, resolve to nothing.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // The app's own storage folder, where UriImageSource makes its image cache folder.
        sealed class Store : IIsolatedStorageFile
        {
            static readonly string Root = Path.Combine(Path.GetTempPath(), "headless-forms-store");

            static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            /// <summary>
            /// Only the directory calls work here; file checks, reads and dates throw, where a
            /// device's app storage serves them.
            /// </summary>
            public Task<bool> GetFileExistsAsync(string path) => throw new NotSupportedException();

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => throw new NotSupportedException();

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => throw new NotSupportedException();

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => throw new NotSupportedException();
        }
    }
}
