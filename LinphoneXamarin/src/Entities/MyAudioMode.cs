/*
 * Declares audio output state names and a listener told of device-type changes, BT connection
 * failures and mute toggles.
 */
namespace LinphoneXamarin.Entities
{
    public enum MYAudioState{ HEARPEACE, SPEAKER, BT, PENDING, DEFAULT  }

    public interface MYAudioListener
    {
        void onAudioChanged(global::Linphone.AudioDeviceType audioDeviceType);
        void onBTConnectionFailed();
        void onMuteChanged(bool isMute);
    }
}
