/*
 * Tells a listener that the call log list changed, or that a request for it failed with an
 * InfoErr.
 */
namespace LinphoneXamarin.Entities
{
    public interface CalllogListener
    {
        void onCallLogListChanged();
        void onCallLogRequestError(InfoErr err);
    }
}
