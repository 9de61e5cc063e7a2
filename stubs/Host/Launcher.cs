// Stand-in for the phone's launcher: starts the app's MainActivity as Android does, on the main thread.
using System;
using Android.Content;
using LinphoneXamarin.Android;
using StandIn;

namespace Host
{
    public static class Launcher
    {
        // Arguments: "--launch <LaunchAction>" puts the launch action extra in the intent, "--link <uri>"
        // makes it a VIEW intent with that data (an app link).
        public static MainActivity Start(string[] args)
        {
            var intent = new Intent(Intent.ActionMain);
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : throw new ArgumentException(args[i] + " needs a value");
                if (args[i] == "--launch") intent.PutExtra(MainActivity.LAUNCH_ACTION_EXTRA, value);
                else if (args[i] == "--link")
                {
                    intent.Action = Intent.ActionView;
                    intent.SetData(Android.Net.Uri.Parse(value));
                }
                else throw new ArgumentException("unknown argument " + args[i]);
            }
            Console.WriteLine("[launcher] data folder " + Phone.DataDir);
            MainActivity activity = null;
            MainLoop.Invoke(() =>
            {
                activity = new MainActivity { Intent = intent };
                activity.PerformCreate(null);
                activity.PerformResume();
            });
            return activity;
        }
    }
}
