// Stand-in for the app's plugin packages: Plugin.CurrentActivity, Plugin.DeviceInfo (this machine's facts),
// Plugin.Vibrate (prints "[vibrate]"), Acr.UserDialogs (dialogs kept on screen until answered),
// Microsoft.AppCenter (analytics and crash reports: nothing is sent) and Xamarin.CommunityToolkit (XCT.Init).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Bundle = Android.OS.Bundle;
using StandIn;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivity();

        class CurrentActivity : ICurrentActivity
        {
            public Activity Activity { get; set; }
            public Context AppContext => Application.Context;
            public void Init(Activity activity, Bundle bundle) { Activity = activity; }
        }
    }
}

namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Id { get; }
        string Manufacturer { get; }
        string Model { get; }
        string Platform { get; }
        string Version { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new ThisMachine();

        class ThisMachine : IDeviceInfo
        {
            /// <summary>
            /// Reads this machine's id file and falls back to its host name, whereas the plugin's
            /// Id on Android is the device's Android ID.
            /// </summary>
            public string Id => Read("/etc/machine-id", Environment.MachineName);
            public string Manufacturer => Read("/sys/class/dmi/id/sys_vendor", "unknown");
            public string Model => Read("/sys/class/dmi/id/product_name", RuntimeInformation.OSArchitecture.ToString());
            public string Platform => "Android";
            /// <summary>
            /// Gives the full OS description string, where the plugin gives the Android release
            /// version.
            /// </summary>
            public string Version => RuntimeInformation.OSDescription;

            static string Read(string file, string fallback)
            {
                try { return File.ReadAllText(file).Trim(); }
                catch (Exception) { return fallback; }
            }
        }
    }
}

namespace Plugin.Vibrate
{
    public interface IVibrate
    {
        void Vibration();
    }

    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new Vibrator();

        class Vibrator : IVibrate
        {
            // The plugin's default length.
            public void Vibration() { Phone.Print("[vibrate] 500 ms"); }
        }
    }
}

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ScreenDialogs();

        class ScreenDialogs : IUserDialogs
        {
            public IDisposable Alert(string message) => Dialogs.Show(null, message, new[] { "Ok" }, index => { });

            // A cancelled confirm leaves the screen and its task is cancelled, as in the library.
            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
            {
                var result = new TaskCompletionSource<bool>();
                Dialog dialog = Dialogs.Show(title, message, new[] { okText ?? "Ok", cancelText ?? "Cancel" }, index => result.TrySetResult(index == 0));
                cancelToken?.Register(() => { dialog.Dispose(); result.TrySetCanceled(); });
                return result.Task;
            }
        }
    }
}

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes { }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init() { }
    }
}
