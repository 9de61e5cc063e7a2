using System.Windows.Input;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;

namespace LinphoneXamarin.EsfUtil
{
    /// <summary>
    /// Waits for the user's personal collaboration link for a Url speed dial: the link becomes the
    /// dial's Number and the command (which opens the URL actions) gets the dial.
    /// </summary>
    public class CollaborationHandler : ICollabListener
    {
        private readonly ICommand command;
        private readonly SpeedDial speedDial;

        public CollaborationHandler(ICommand command, SpeedDial speedDial)
        {
            this.command = command;
            this.speedDial = speedDial;
        }

        public void onPersonalLinkResponse(MySendRequestHelper.PersonalLinkRootobjectResponse personalLinkRootobjectResponse)
        {
            speedDial.Number = personalLinkRootobjectResponse.link;
            if (command != null && command.CanExecute(speedDial))
            {
                command.Execute(speedDial);
            }
        }
    }
}
