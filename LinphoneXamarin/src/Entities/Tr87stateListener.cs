/*
 * TR87 session callbacks for invited and ended, plus a connection-info response as an InfoMessage.
 */
namespace LinphoneXamarin.Entities
{
    public interface Tr87stateListener
    {
        void onTr87Invited();
        void onTr87Ended();
        void onTr87ConnectionInfoResponse(Linphone.InfoMessage infoMessage);
    }
}
