// Stand-in for the Android platform classes (Mono.Android, AndroidX, Android.Support) that the app uses.
// The activity lifecycle is driven by stubs/Host as the phone's OS; preferences live in a JSON file in the
// app's data folder; the Downloads folder is this machine's; display, input method and notifications are
// plain stand-ins that print what a phone would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    public class Activity : Context
    {
        bool started, destroyed;

        public Intent Intent { get; set; }
        /// <summary>
        /// Android gives the view that has focus, or null if none does. This stub always gives
        /// null, so code that hides the keyboard for the focused view finds nothing to act on.
        /// </summary>
        public View CurrentFocus => null;
        public IWindowManager WindowManager { get; } = new Android.Views.WindowManager();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }

        // Android 12 and later move a root activity to the back instead of finishing it.
        public virtual void OnBackPressed() { PerformStop(); }

        // As on Android, finishing is carried out after the current work on the main thread.
        public void Finish()
        {
            MainLoop.Post(() =>
            {
                if (destroyed) return;
                destroyed = true;
                PerformStop();
                OnDestroy();
                Phone.OnActivityDestroyed(this);
            });
        }

        // Called by the phone's OS (stubs/Host), as Android calls an activity's lifecycle.
        public void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
        /// <summary>
        /// Android calls OnResume after OnStart. This stub has no OnResume or OnPause: resuming
        /// only runs OnStart, and only the first time after a stop.
        /// </summary>
        public void PerformResume() { if (!started) { started = true; OnStart(); } }
        public void PerformStop() { if (started) { started = false; OnStop(); } }
        public void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
    }

    public class Application : Context
    {
        /// <summary>
        /// This is one Application object made by the stub. Unlike Android's application context,
        /// it is not the running app's Application.
        /// </summary>
        public static Context Context { get; } = new Application();
    }

    public class Service : Context { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        /// <summary>
        /// Android gives a manager for each system service name it knows. This stub gives one only
        /// for the input method service and null for every other name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) =>
            name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMediaButton = "android.intent.action.MEDIA_BUTTON";
        public const string ActionHeadsetPlug = "android.intent.action.HEADSET_PLUG";

        /// <summary>
        /// Android intents hold extras of many types. This stub keeps only string extras.
        /// </summary>
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent(string action) { Action = action; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string DataString => Data?.ToString();

        public Intent SetData(Android.Net.Uri uri) { Data = uri; return this; }
        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value : null;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        void Apply();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, UiMode = 512 }

    public enum LaunchMode { SingleTask }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Preferences
{
    // The default shared preferences: one JSON object in "shared_prefs.json" in the app's data folder.
    public static class PreferenceManager
    {
        /// <summary>
        /// Android hands back the same cached preferences object on each call. This stub makes a
        /// new one each time, and it has no getters, so values can be written but not read back.
        /// </summary>
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => new SharedPreferences();

        class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
        {
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public ISharedPreferencesEditor Edit() => this;
            public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }

            /// <summary>
            /// Android's Apply updates memory at once and writes to disk in the background. This
            /// stub reads and rewrites the JSON file on the calling thread. It keeps the pending
            /// changes after Apply, so a later Apply on the same editor writes them again.
            /// </summary>
            public void Apply()
            {
                string file = Path.Combine(Phone.DataDir, "shared_prefs.json");
                var all = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(file))
                    : new Dictionary<string, object>();
                foreach (var change in changes)
                    all[change.Key] = change.Value;
                File.WriteAllText(file, JsonSerializer.Serialize(all));
            }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        /// <summary>
        /// Android counts the bundle's mappings. This stub holds none and always answers 0.
        /// </summary>
        public int Size() => 0;
    }

    public class Handler : Java.Lang.Object { }

    public interface IBinder { }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        // The public Downloads folder is this machine's: XDG_DOWNLOAD_DIR, or ~/Downloads.
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string folder = System.Environment.GetEnvironmentVariable("XDG_DOWNLOAD_DIR");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Downloads");
            // Android returns this folder without creating it. This stub creates it if it is
            // missing.
            Directory.CreateDirectory(folder);
            return new Java.IO.File(folder);
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Audio { }
    }
}

namespace Android.Graphics
{
    public class RectF : Java.Lang.Object { }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public class Size : Java.Lang.Object { }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Android gives the token while the view is attached to a window. This stub always gives
        /// null.
        /// </summary>
        public IBinder WindowToken => null;
    }

    public class TextureView : View
    {
        public TextureView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    // The phone's screen: 1080 x 1920 pixels.
    public class Display : Java.Lang.Object
    {
        public int Width => 1080;
        public int Height => 1920;
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Telecom
{
    public class PhoneAccountHandle : Java.Lang.Object { }

    public partial class ConnectionRequest : Java.Lang.Object
    {
        public Bundle Extras { get; set; }
    }

    public partial class Connection : Java.Lang.Object { }

    public abstract class ConnectionService : Android.App.Service
    {
        public virtual Connection OnCreateIncomingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) => null;
        public virtual void OnCreateIncomingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) { }
        public virtual Connection OnCreateOutgoingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) => null;
        public virtual void OnCreateOutgoingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request) { }
    }
}

namespace AndroidX.Core.App
{
    public class NotificationManagerCompat
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void CancelAll() { Phone.Print("[notifications] cleared"); }
    }
}

// Namespaces the app names in `using` lines without using a type from them.
namespace Android.Telephony { static class NamespaceOnly { } }
namespace Android.Widget { static class NamespaceOnly { } }
namespace Android.Graphics.Drawables { static class NamespaceOnly { } }
namespace Android.Support.V4.Media.Session { static class NamespaceOnly { } }
