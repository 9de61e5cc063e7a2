/*
 * Routes call audio through the engine's audio devices and plays short sound files with an Android
 * MediaPlayer, from one lazily created instance. The constructor takes the engine core and
 * registers a listener that passes each device change's type to _MYAudioListener, when one is set.
 * setAudioState picks a playback device whose type maps to the wanted route. playFile and
 * stopPlayer share the player field, so a new sound first releases the previous player.
 */
using System.Linq;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The audio route of the calls (earpiece, speaker or Bluetooth, from the engine's audio
    /// devices) and the short sounds the app plays through the phone's media player.
    /// </summary>
    public sealed class MyAudioManager
    {
        private static MyAudioManager instance = null;
        private static readonly object padlock = new object();

        public MYAudioListener _MYAudioListener;
        private global::Android.Media.MediaPlayer player;
        private Core core;

        private MyAudioManager()
        {
            core = LinphoneBase.Instance.linphoneCore;
            CoreListener listener = Factory.Instance.CreateCoreListener();
            // The listener may be assigned after construction; until then, device changes are
            // dropped by the null check.
            listener.OnAudioDeviceChanged = (lc, device) => _MYAudioListener?.onAudioChanged(device.Type);
            core.AddListener(listener);
        }

        public static MyAudioManager Instance
        {
            get
            {
                // The lock keeps two threads from each building an instance and registering two
                // core listeners.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MyAudioManager();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Sends the calls' sound to the chosen route; the engine reports the change back through
        /// onAudioChanged. Bluetooth with no headset paired reports onBTConnectionFailed.
        /// </summary>
        public void setAudioState(MYAudioState state)
        {
            addLog("setAudioState " + state);
            AudioDevice device = core.AudioDevices.FirstOrDefault(d =>
                (d.Capabilities & AudioDeviceCapabilities.CapabilityPlay) != 0 && routeOf(d.Type) == state);
            // With no matching device, routes other than Bluetooth fail with no report.
            if (device == null)
            {
                if (state == MYAudioState.BT)
                    _MYAudioListener?.onBTConnectionFailed();
                return;
            }
            // Setting both the default and the current output moves the call that is running now
            // and the calls that come later.
            core.DefaultOutputAudioDevice = device;
            core.OutputAudioDevice = device;
        }

        public void playFile(string fileName)
        {
            stopPlayer();
            player = new global::Android.Media.MediaPlayer();
            player.SetDataSource(fileName);
            player.Prepare();
            player.Start();
        }

        public void playErrorNotification()
        {
            playFile("error_notification.mp3");
        }

        public void stopPlayer()
        {
            if (player == null)
                return;
            player.Stop();
            player.Release();
            // Clearing the field lets a second stopPlayer return at once instead of stopping a
            // released player.
            player = null;
        }

        private static MYAudioState routeOf(AudioDeviceType type)
        {
            // The device type is mapped to a route through its string name.
            return MyEnumHelper.getMYAudioStateTypeFromString(MyEnumHelper.getAudioDeviceTypeAsString(type));
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "MyAudioManager");
        }
    }
}
