/*
 * Reports a change of subscription state as a boolean, on or off.
 */
namespace LinphoneXamarin.Entities
{
    public interface SubscribeEventListener
    {
        void onSubscribeStatechanged(bool isOn);
    }
}
