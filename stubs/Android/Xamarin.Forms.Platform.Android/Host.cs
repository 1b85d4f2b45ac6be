// Stand-in for the Android host (not rebuilt here): Xamarin.Forms' Android platform part that shows
// the app's pages. Forms.Init makes Xamarin.Forms run on this machine; LoadApplication shows the
// application's MainPage and sends it Start. Shown pages and popups are platform-enabled and sent
// Appearing/Disappearing as they come and go, DisplayAlert is answered (and printed), every view of a
// shown page with a registered renderer gets one, and the UI runs on one thread, as Android's does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            // Only ExportRenderer attributes are scanned here. Xamarin.Forms' Android Init also
            // registers exported cells and image source handlers, so such custom handlers are not
            // found in this stub.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// Returns an empty dictionary, so Device.Styles keys such as TitleStyle resolve to
            /// nothing. Xamarin.Forms on Android supplies those styles.
            /// </summary>
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary();
            }
        }

        /// <summary>
        /// Screen sizes and scaling are fixed at 1080×1920 pixels, 360×640 scaled and factor 3,
        /// where Xamarin.Forms reads the device's display metrics.
        /// </summary>
        class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>
        /// The app's own storage (image cache), a folder of the device's application data.
        /// </summary>
        class AppStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "xamarin.forms", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }

        class UiTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(_ => Phone.Post(() => SendSignals()), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Phone.IsUiThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light, where Xamarin.Forms on Android reports the system's dark or light
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action)
            {
                Phone.Post(action);
            }

            public Ticker CreateTicker()
            {
                return new UiTicker();
            }

            /// <summary>
            /// Every assembly the app ships with, as an APK holds them.
            /// </summary>
            public Assembly[] GetAssemblies()
            {
                Phone.ShippedAssemblies();
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Every native control measures 100×40 whatever the constraints, where
                // Xamarin.Forms measures the Android view itself. Layouts sized by their content
                // will differ from a phone.
                return new SizeRequest(new Size(100, 40));
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                // The cancellation token is ignored here, and a non-success status throws.
                // Xamarin.Forms on Android passes the token on and gives null for a failed status.
                return http.GetStreamAsync(uri);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                return new AppStorage();
            }

            public void OpenUriAction(Uri uri)
            {
                Xamarin.Essentials.Launcher.OpenAsync(uri);
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Phone.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication()
            {
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// Shows the application's MainPage and sends it Start.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Phone.Load(application);
        }
    }

    /// <summary>
    /// The stand-in phone: the UI thread, the pages shown on it, the alerts answered, and the renderers.
    /// </summary>
    public static class Phone
    {
        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                Phone.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                Run(() => d(state));
            }
        }

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
        static Thread uiThread;
        static long lastWork;
        static int running;

        public static Application Application { get; private set; }

        /// <summary>
        /// Every alert the app showed, as "title: message".
        /// </summary>
        public static List<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// What the app threw on the UI thread; on Android it would have stopped.
        /// </summary>
        public static List<Exception> Crashes { get; } = new List<Exception>();

        public static Action<string> Log { get; set; } = s => { };

        public static bool IsUiThread => Thread.CurrentThread == uiThread;

        public static void Post(Action action)
        {
            Interlocked.Exchange(ref lastWork, DateTime.UtcNow.Ticks);
            queue.Add(action);
        }

        /// <summary>
        /// Runs on the UI thread and waits for it; what it throws comes back here.
        /// </summary>
        public static T Run<T>(Func<T> func)
        {
            if (IsUiThread)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Run(Action action)
        {
            Run(() =>
            {
                action();
                return true;
            });
        }

        /// <summary>
        /// Waits until the UI thread has had nothing to do for a while.
        /// </summary>
        public static void WaitIdle(Func<bool> busy = null, int quietMilliseconds = 300, int timeoutMilliseconds = 20000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (DateTime.UtcNow < end)
            {
                var quiet = DateTime.UtcNow.Ticks - Interlocked.Read(ref lastWork);
                if (busy?.Invoke() == true)
                    Interlocked.Exchange(ref lastWork, DateTime.UtcNow.Ticks);
                else if (queue.Count == 0 && Volatile.Read(ref running) == 0 && quiet > TimeSpan.FromMilliseconds(quietMilliseconds).Ticks)
                    return;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Starts the activity marked as the main launcher among the app's assemblies.
        /// </summary>
        public static Activity StartMainLauncher()
        {
            if (uiThread == null)
            {
                uiThread = new Thread(Loop) { IsBackground = true, Name = "main" };
                uiThread.Start();
            }
            return Run(() =>
            {
                var type = ShippedAssemblies()
                    .SelectMany(a => a.GetTypes().Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true))
                    .First();
                var activity = (Activity)Activator.CreateInstance(type);
                activity.PerformCreate(null);
                return activity;
            });
        }

        /// <summary>
        /// Every assembly the app ships with, as an APK holds them, loaded.
        /// </summary>
        internal static List<Assembly> ShippedAssemblies()
        {
            var assemblies = new List<Assembly>();
            foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    assemblies.Add(Assembly.Load(AssemblyName.GetAssemblyName(dll)));
                }
                catch (Exception)
                {
                }
            }
            return assemblies;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref running, 1);
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Crashes.Add(ex);
                    Log("CRASH: " + ex);
                }
                Volatile.Write(ref running, 0);
                Interlocked.Exchange(ref lastWork, DateTime.UtcNow.Ticks);
            }
        }

        internal static void Load(Application application)
        {
            Application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(application, Page.AlertSignalName, (page, alert) =>
            {
                Alerts.Add(alert.Title + ": " + alert.Message);
                Log("ALERT: " + alert.Title + ": " + alert.Message + " [" + (alert.Accept ?? alert.Cancel) + "]");
                // Every alert is answered at once: true when it has an accept button, otherwise
                // false. On Android the alert waits for the user's tap.
                alert.SetResult(alert.Accept != null);
            });
            PopupNavigation.Instance.Pushed += (s, popup) => Show(popup);
            PopupNavigation.Instance.Popped += (s, popup) => Hide(popup);
            Show(application.MainPage);
            application.SendStart();
            application.MainPage.SendAppearing();
        }

        /// <summary>
        /// The page on top of the screen: the last popup, else the navigation stack's current page.
        /// </summary>
        public static Page TopPage => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Current(Application?.MainPage);

        static Page Current(Page page)
        {
            return page is NavigationPage navigation ? Current(navigation.CurrentPage) : page;
        }

        static void Show(Page page)
        {
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    if (stack.Count > 1)
                        stack[stack.Count - 2].SendDisappearing();
                    Show(e.Page);
                    e.Page.SendAppearing();
                };
                navigation.Popped += (s, e) =>
                {
                    e.Page.SendDisappearing();
                    Hide(e.Page);
                    navigation.CurrentPage.SendAppearing();
                };
                navigation.PoppedToRoot += (s, e) =>
                {
                    foreach (var popped in ((PoppedToRootEventArgs)e).PoppedPages)
                    {
                        popped.SendDisappearing();
                        Hide(popped);
                    }
                    navigation.CurrentPage.SendAppearing();
                };
                foreach (var child in navigation.Navigation.NavigationStack)
                    Show(child);
                return;
            }
            foreach (var view in new VisualElement[] { page }.Concat(page.Descendants().OfType<VisualElement>()))
            {
                var type = Registrar.Registered.GetHandlerTypeForObject(view);
                if (renderers.ContainsKey(view) || type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    continue;
                var renderer = (IVisualElementRenderer)Activator.CreateInstance(type);
                renderer.SetElement(view);
                renderers[view] = renderer;
            }
        }

        static void Hide(Page page)
        {
            foreach (var view in new VisualElement[] { page }.Concat(page.Descendants().OfType<VisualElement>()))
            {
                if (renderers.TryGetValue(view, out var renderer))
                {
                    renderers.Remove(view);
                    renderer.Dispose();
                }
            }
        }
    }
}
