/*
 * Parameterless notifications that the favourites list, or presence within it, changed.
 */
namespace LinphoneXamarin.Entities
{
    public interface FavListener
    {
        void onFavListChanged();
        void onPresenceListChanged();
    }
}
