/*
 * Declares two collaboration interfaces: an awaitable alert display with a matching cancel call,
 * and a listener that receives the personal-link response object.
 */
using LinphoneXamarin.Util;
using System.Threading.Tasks;

namespace LinphoneXamarin.Entities
{
    public interface ICollabAlertListener
    {
        Task DisplayCollabAlert(string title, string message);
        void CancelCollabAlert();
    }

    
    public interface ICollabListener
    {
        void onPersonalLinkResponse(MySendRequestHelper.PersonalLinkRootobjectResponse personalLinkRootobjectResponse);
    }
}
