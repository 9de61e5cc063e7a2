/*
 * Reports an external contact upload as success, failure, or progress given as chunks left.
 */
namespace LinphoneXamarin.Entities
{
    public interface IExternalContactSyncListener
    {
        void onSuccessExternalContatctUploaded();
        void onProgressExternalContatctUploaded(double chunkLeft);

        void onFailExternalContatctUploaded();
    }
}
