/*
 * Pushes new counter values for messages, calls and voicemail to a listener.
 */
namespace LinphoneXamarin.Entities
{
    public interface IMissedCounterListener
    {
        void onMessageCounterchanged(int counter);
        void onCallCounterchanged(int counter);
        void onVMCounterChanged(int counter);
    }
}
