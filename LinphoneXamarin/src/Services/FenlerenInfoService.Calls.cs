namespace LinphoneXamarin.Services
{
    public partial class FenlerenInfoService
    {
        /// <summary>
        /// The PBX's conference NOTIFY (a participant left) goes to CallService.
        /// </summary>
        partial void registerCallsHandlers()
        {
            eventHandlers["CONFERENCE"] = body => CallService.Instance.onParticipantLeft(body);
        }
    }
}
