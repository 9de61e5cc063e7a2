// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity): installs the platform
// services that run Xamarin.Forms on the phone's main loop, keeps page alerts and action sheets on screen
// until they are answered, raises Appearing/Disappearing as the shown page changes (as the renderers do)
// and hands app links and lifecycle changes to the Application.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object subscriber = new object();

        static bool initialized;

        public static void Init(Context activity, Bundle bundle)
        {
            if (initialized) return;
            initialized = true;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) =>
                Dialogs.Show(alert.Title, alert.Message, new[] { alert.Accept, alert.Cancel },
                    index => alert.SetResult(alert.Accept != null && index == 0)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) =>
            {
                var buttons = new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(b => b != null).ToList();
                Dialogs.Show(sheet.Title, "", buttons, index => sheet.SetResult(buttons[index]));
            });
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// These sizes are fixed here; the real platform reads them from the display. The
            /// numbers fit together: 1080 / 3 = 360 and 1920 / 3 = 640.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainLoop.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// On Android, Forms follows the system's night mode. This stub always reports Light.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) { MainLoop.Post(action); }
            public void StartTimer(TimeSpan interval, Func<bool> callback) { MainLoop.StartTimer(interval, callback); }
            public Ticker CreateTicker() => new LoopTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public void OpenUriAction(Uri uri) { Phone.Print("[browser] " + uri); }
            /// <summary>
            /// On Android, Forms downloads the stream. This stub gives a null stream, so nothing
            /// such as a remote image is loaded.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
            /// <summary>
            /// On Android, Forms measures the native view. This stub always reports 0 x 0.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
            public void QuitApplication() { Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity?.Finish(); }

            // Android's named font sizes in scaled pixels.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }
        }

        // Animation frames every 16 ms on the main loop while enabled.
        class LoopTicker : Ticker
        {
            int generation;

            protected override void EnableTimer()
            {
                int mine = ++generation;
                MainLoop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (mine != generation) return false;
                    SendSignals();
                    return true;
                });
            }

            protected override void DisableTimer() { generation++; }
        }

        // Application storage in the app's data folder.
        class AppStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Phone.DataDir, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        bool sleeping;
        Page appeared;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            MainLoop.AfterEach += UpdateShownPage;
            CheckForAppLink(Intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (sleeping) application?.SendResume();
            else application?.SendStart();
            sleeping = false;
        }

        protected override void OnStop()
        {
            base.OnStop();
            sleeping = true;
            application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            MainLoop.AfterEach -= UpdateShownPage;
            base.OnDestroy();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            CheckForAppLink(intent);
        }

        // The back key goes to the shown page first (a NavigationPage pops), then closes a modal page.
        public override void OnBackPressed()
        {
            Page main = application?.MainPage;
            var modals = main?.Navigation.ModalStack;
            Page top = modals != null && modals.Count > 0 ? modals[modals.Count - 1] : main;
            if (top != null && top.SendBackButtonPressed()) return;
            if (top != null && top != main)
            {
                main.Navigation.PopModalAsync();
                return;
            }
            base.OnBackPressed();
        }

        void CheckForAppLink(Intent intent)
        {
            if (intent?.Action != Intent.ActionView || string.IsNullOrWhiteSpace(intent.DataString)) return;
            application?.SendOnAppLinkRequestReceived(new Uri(intent.DataString));
        }

        // As the renderers do: a shown page and the pages around it are on the platform (so their alerts
        // are shown), and it appears when it is attached to the window and disappears when detached.
        void UpdateShownPage()
        {
            Page shown = Screen.ShownPage;
            for (Element element = shown; element is Page page; element = element.Parent)
                page.IsPlatformEnabled = true;
            if (shown == appeared) return;
            Page previous = appeared;
            appeared = shown;
            previous?.SendDisappearing();
            shown?.SendAppearing();
        }
    }
}
