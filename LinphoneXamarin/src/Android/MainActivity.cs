using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using LinphoneXamarin.Util;
using Plugin.CurrentActivity;
using Xamarin.Forms.Platform.Android;

namespace LinphoneXamarin.Android
{
    /// <summary>
    /// The Android head: starts Forms and the plugins, takes the launch action from the intent and loads
    /// App. It is also the current activity the shared code casts to its listener interfaces.
    /// </summary>
    [Activity(Label = "LinphoneXamarin", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true,
        LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode)]
    public class MainActivity : FormsAppCompatActivity, RingListener, lifeCycleHandler, VideoListener, MySensorListener
    {
        /// <summary>
        /// Intent extra with the name of a LaunchAction (e.g. from a push notification); missing or
        /// unknown names leave SharedData.launchAction as it is.
        /// </summary>
        public const string LAUNCH_ACTION_EXTRA = "launchAction";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            readLaunchAction(Intent);
            LoadApplication(new App(Handle));
        }

        private void readLaunchAction(Intent intent)
        {
            string name = intent?.GetStringExtra(LAUNCH_ACTION_EXTRA);
            LaunchAction action;
            if (name != null && Enum.TryParse(name, out action))
            {
                SharedData.Instance.launchAction = action;
            }
            addLog("launch action extra: " + (name ?? "none"));
        }

        public void doDestroy(string reason)
        {
            addLog("doDestroy: " + reason);
            Finish();
        }

        public void onRingSoundToggled(bool isRing)
        {
            addLog("onRingSoundToggled: " + isRing);
        }

        // There is no camera view or proximity sensor on this head: the requests are logged.
        public void setVideo(Linphone.Call call)
        {
            addLog("setVideo");
        }

        public void removeVideo()
        {
            addLog("removeVideo");
        }

        public void addIncomingCallComponent(string title)
        {
            addLog("addIncomingCallComponent: " + title);
        }

        public void removeIncomingCallComponent()
        {
            addLog("removeIncomingCallComponent");
        }

        public void startProximity()
        {
            addLog("startProximity");
        }

        public void stopProximity()
        {
            addLog("stopProximity");
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "MainActivity");
            System.Console.WriteLine("MainActivity: " + message);
        }
    }
}
