/*
 * Signals that the user's own info changed, with a flag for whether the image is included.
 */
namespace LinphoneXamarin.Entities
{
    public interface MyContactListener
    {
        void onMyInfoChanged(bool includeImage);
    }
}
