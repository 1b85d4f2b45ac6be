using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CountyServices;
using Launcher;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValdeVio.Tests
{
    /// <summary>
    /// The app started once, as the launcher starts MainActivity, against the county server stand-in
    /// on this machine; the device's storage is a fresh folder.
    /// </summary>
    public static class TestPhone
    {
        static readonly object gate = new object();
        static bool started;

        public static string Services { get; private set; }
        public static string Root { get; } = Path.Combine(Path.GetTempPath(), "valdevio-tests-" + Guid.NewGuid().ToString("N"));

        public static void Start()
        {
            lock (gate)
            {
                if (started)
                    return;
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // The folder must exist, or the device's storage falls back to the working folder.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Root, "device")).FullName);
                var server = CountyServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(Root, "server") });
                server.StartAsync().GetAwaiter().GetResult();
                Services = server.Urls.First();
                Environment.SetEnvironmentVariable("VALDEVIO_SERVICES", Services);
                Screen.Start();
                started = true;
            }
        }

        /// <summary>
        /// Back to the main page with no popup, as a user who closes everything.
        /// </summary>
        public static void Home()
        {
            Start();
            Xamarin.Forms.Platform.Android.Phone.Run(() =>
            {
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync();
                ((NavigationPage)Application.Current.MainPage).PopToRootAsync();
            });
            Screen.WaitIdle();
        }

        /// <summary>
        /// Waits until the condition, checked off the UI thread, holds.
        /// </summary>
        public static bool Eventually(Func<bool> condition)
        {
            for (var end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end; Thread.Sleep(100))
            {
                if (condition())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs launcher commands, one a line, and returns the screen they leave.
        /// </summary>
        public static string Do(params string[] commands)
        {
            Start();
            foreach (var command in commands)
                Screen.Command(command);
            Assert.Empty(Xamarin.Forms.Platform.Android.Phone.Crashes);
            return Screen.Print();
        }
    }
}
