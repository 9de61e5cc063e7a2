/*
 * UI notices: a call failure reason; info events with title, body, duration and a collaboration
 * flag; and collaboration text.
 */
namespace LinphoneXamarin.Entities
{
    public interface UIMessageListener
    {
        void onCallFailed(string reason);
        void onInfoEvent(string title , string body,int duration,bool isCollab);

        void setCollaborationMessage(string message);
    }
}
