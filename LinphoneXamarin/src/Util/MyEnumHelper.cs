/*
 * Maps enums to what the pages show: audio device types to route names and back, call states to
 * status text, chat types to icon file names and info errors to messages. The two audio-route
 * methods are static and must keep the same three names, since a name is read back by exact match;
 * the rest are reached through a singleton created on first use. Some call-state texts come from
 * the application's resource dictionary, so they need Application.Current with those keys loaded.
 */
using Linphone;
using LinphoneXamarin.Entities;
using Xamarin.Forms;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Turns enum values into the texts and images the pages show, and audio route names back
    /// into MYAudioState.
    /// </summary>
    public sealed class MyEnumHelper
    {
        private static MyEnumHelper instance = null;
        private static readonly object padlock = new object();

        public static MyEnumHelper Instance
        {
            get
            {
                // Every read takes the lock, so concurrent first reads still create only one
                // instance.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MyEnumHelper();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The route names listed on the call screen; getMYAudioStateTypeFromString reads them back.
        /// </summary>
        public static string getAudioDeviceTypeAsString(AudioDeviceType type)
        {
            switch (type)
            {
                case AudioDeviceType.Speaker:
                    return "Speaker";
                case AudioDeviceType.Bluetooth:
                // Both Bluetooth kinds share one name, so reading it back gives BT for either and
                // the two cannot be told apart.
                case AudioDeviceType.BluetoothA2DP:
                    return "Bluetooth";
                case AudioDeviceType.Earpiece:
                    return "Earpiece";
                default:
                    // Any other type shows its enum name, which getMYAudioStateTypeFromString
                    // turns into DEFAULT.
                    return type.ToString();
            }
        }

        public static MYAudioState getMYAudioStateTypeFromString(string name)
        {
            // Exact, case-sensitive match; null or any other text gives DEFAULT.
            switch (name)
            {
                case "Earpiece":
                    return MYAudioState.HEARPEACE;
                case "Speaker":
                    return MYAudioState.SPEAKER;
                case "Bluetooth":
                    return MYAudioState.BT;
                default:
                    return MYAudioState.DEFAULT;
            }
        }

        public string getCallStateAsString(CallState state)
        {
            switch (state)
            {
                case CallState.IncomingReceived:
                case CallState.IncomingEarlyMedia:
                    // Looked up in the application's resources and cast to string, unlike the
                    // fixed English texts around it.
                    return (string)Application.Current.Resources["incomingCall"];
                case CallState.OutgoingInit:
                case CallState.OutgoingProgress:
                    return "Calling...";
                case CallState.OutgoingRinging:
                case CallState.OutgoingEarlyMedia:
                    return "Ringing...";
                case CallState.Connected:
                case CallState.StreamsRunning:
                // States in which an established call renegotiates still read as connected.
                case CallState.Updating:
                case CallState.UpdatedByRemote:
                    return "Connected";
                case CallState.Pausing:
                case CallState.Paused:
                    return (string)Application.Current.Resources["held"];
                case CallState.PausedByRemote:
                    return "Held by the other side";
                case CallState.Resuming:
                    return "Resuming...";
                case CallState.Error:
                    return (string)Application.Current.Resources["call_failed"];
                case CallState.End:
                case CallState.Released:
                    return "Call Ended";
                default:
                    // Unlisted states show their raw enum name.
                    return state.ToString();
            }
        }

        public ImageSource getIconFromChatType(ChatType chatType)
        {
            switch (chatType)
            {
                case ChatType.All:
                    // Each string converts implicitly to an ImageSource, so it must name an image
                    // bundled with the app.
                    return "messages_icon.png";
                case ChatType.SMS:
                    return "sms_icon.png";
                case ChatType.WEB:
                    return "webchat_icon.png";
                case ChatType.WHATSAPP:
                    return "whatsapp_icon.png";
                default:
                    return "chat_icon.png";
            }
        }

        public string getInfoErrAsString(InfoErr err)
        {
            switch (err)
            {
                case InfoErr.BUSY:
                    return "The server is busy, please try again later";
                case InfoErr.NO_DATA:
                    return "No data";
                // Every error besides BUSY and NO_DATA reads as not supported.
                default:
                    return "Not supported";
            }
        }
    }
}
