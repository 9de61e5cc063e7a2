/*
 * Registers an exported receiver for media-button and headset-plug intents. On either intent it
 * only writes a console line, so neither a button press nor a headset change leads to any action
 * here.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Runtime;
using Android.Util;
using LinphoneXamarin;
using LinphoneXamarin.Entities;

using Debug = System.Diagnostics.Debug;
using Android.Support.V4.Media.Session;

namespace LinphoneXamarin.Android
{
    [BroadcastReceiver(Exported = true, Enabled = true)]
    [IntentFilter(new[] { Intent.ActionMediaButton, Intent.ActionHeadsetPlug })]
    public class MediaBtnReciever : BroadcastReceiver
    {

        // Returns the receiver's Java class name, as given by Class.Name.
        public string ComponentName
        {
            get
            {
                return Class.Name;
            }
        }
        public override void OnReceive(Context context, Intent intent)
        {
            Console.WriteLine("jdoe: MediaBtnReciever onRecieve ");
        }
    }


}
