/*
 * One parameterless callback signalling that SDK contacts have arrived.
 */
namespace LinphoneXamarin.Entities
{
    public interface ISDKContactListener
    {
        void onSDKContactArrived();
    }
}
