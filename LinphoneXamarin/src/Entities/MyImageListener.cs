/*
 * Delivers image content as a string, keyed by a long image signature.
 */
namespace LinphoneXamarin.Entities
{
    public interface MyImageListener
    {
        void onImageResponse(long imageSignature, string imageContent);
    }
}
