using LinphoneXamarin.Util;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// Video listener that attaches video for a Linphone call, removes it, and adds or removes the
    /// incoming-call component with a title.
    /// </summary>
    public interface VideoListener
    {
        void setVideo(Linphone.Call call);

        void removeVideo();

        void addIncomingCallComponent(string title);
        void removeIncomingCallComponent();
    }
}
