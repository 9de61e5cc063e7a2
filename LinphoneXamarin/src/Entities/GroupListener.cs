/*
 * One parameterless callback signalling that the group list changed.
 */
namespace LinphoneXamarin.Entities
{
    public interface GroupListener
    {
        void onGroupListChanged();
    }
}
