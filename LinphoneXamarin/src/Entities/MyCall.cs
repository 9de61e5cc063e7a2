using System.Collections.Generic;
using Linphone;
using Xamarin.Forms;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One call as the pages show it. CallService keeps these in myCalls with the call in focus
    /// first. callid is empty until the PBX has named the call. connectedTime is in seconds since
    /// the Unix epoch, -1 until the call connects.
    /// </summary>
    public class MyCall
    {
        public string callid;
        public string name;
        public string alias;
        public ImageSource image;
        public CallState state;
        public long connectedTime = -1;
        public bool isCurrentCall;
        public bool isHeld;
        public bool isMute;
        public bool isVideo;
        public bool isPendingVideo;
        public bool isRemotePendingVideo;
        public bool isPendingIncoming;
        public bool isInConference;
        public List<string> conferenceParticipates;
    }

    /// <summary>
    /// The transfer ICallEventListener.onTransferEvent names; the app reports transfers through
    /// CallsListener.onTransfered, so it carries nothing yet.
    /// </summary>
    public class myTransfer
    {
    }
}
