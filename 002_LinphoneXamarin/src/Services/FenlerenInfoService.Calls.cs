using LinphoneXamarin.Entities;

namespace LinphoneXamarin.Services
{
    public partial class FenlerenInfoService
    {
        /// <summary>
        /// The page's message bar (call screen or call bar) that shows call failures and info events.
        /// </summary>
        public UIMessageListener uIInfoListener2;

        /// <summary>
        /// The PBX's conference NOTIFY (a participant left) goes to CallService.
        /// </summary>
        partial void registerCallsHandlers()
        {
            eventHandlers["CONFERENCE"] = body => CallService.Instance.onParticipantLeft(body);
        }
    }
}
