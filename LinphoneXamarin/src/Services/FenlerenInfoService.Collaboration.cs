using System;
using LinphoneXamarin.Entities;
using LinphoneXamarin.EsfUtil;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// Collaboration and feature buttons: the personal collaboration link of Url speed dials,
    /// collaboration started from a call, the yes/no answer to a peer's offer, and the PBX events
    /// FEATUREBUTTONS, OFFER_COLLAB_REQUEST, OFFER_COLLAB_STATUS, COLLAB_CANCELD and
    /// COLLABORATION_ERR. The speed-dial grid is fetched as an info-process step after login.
    /// </summary>
    public partial class FenlerenInfoService
    {
        public ICollabAlertListener collabAlertListener;

        partial void registerCollaborationHandlers()
        {
            eventHandlers[InfoRecivedType.FEATUREBUTTONS.ToString()] = body => DialSpeedService.Instance.onFeatureButtons(body);
            eventHandlers[InfoRecivedType.OFFER_COLLAB_REQUEST.ToString()] = body =>
                collabAlertListener?.DisplayCollabAlert("Collaboration", body["from"] + " invites you to collaborate");
            eventHandlers[InfoRecivedType.OFFER_COLLAB_STATUS.ToString()] = body =>
                uIInfoListener?.setCollaborationMessage("Collaboration " + body["status"] + " by " + body["from"]);
            eventHandlers[InfoRecivedType.COLLAB_CANCELD.ToString()] = body => collabAlertListener?.CancelCollabAlert();
            eventHandlers[InfoRecivedType.COLLABORATION_ERR.ToString()] = body =>
                uIInfoListener?.setCollaborationMessage((string)body["reason"]);
            infoProcessSteps.Add(() => DialSpeedService.Instance.downloadGrid());
        }

        /// <summary>
        /// Asks the PBX for the user's personal collaboration link and hands it to the handler.
        /// False (and the "not enabled" alert) when collaboration is not allowed for this user.
        /// </summary>
        public bool getPersonalCollabLink(CollaborationHandler collaborationHandler)
        {
            if (!isCollaborationAllowed())
            {
                return false;
            }
            sendInfoRequest("getPersonalCollabLink", new JObject(), response =>
            {
                if (isCollaborationResponseOk(response))
                {
                    collaborationHandler.onPersonalLinkResponse(response.ToObject<MySendRequestHelper.PersonalLinkRootobjectResponse>());
                }
            });
            return true;
        }

        /// <summary>
        /// Offers collaboration to the other party of the call; the PBX answers with the meeting
        /// link, which opens in the browser. The peer's answer comes as OFFER_COLLAB_STATUS.
        /// </summary>
        public void startCollaboration(string collaborationType, string destination, string callId)
        {
            if (!isCollaborationAllowed())
            {
                return;
            }
            JObject fields = new JObject { ["collaborationType"] = collaborationType, ["destination"] = destination, ["callId"] = callId };
            sendInfoRequest("startCollaboration", fields, response =>
            {
                if (isCollaborationResponseOk(response))
                {
                    Browser.OpenAsync(new Uri((string)response["link"]), BrowserLaunchMode.SystemPreferred);
                }
            });
        }

        /// <summary>
        /// The answer to the pending offer: "ACCEPTED" or "REJECTED".
        /// </summary>
        public void sendCollaborationOfferStatus(string status)
        {
            sendInfoRequest("collabOfferStatus", new JObject { ["status"] = status }, response => isResponseOk(response));
        }

        private bool isCollaborationAllowed()
        {
            if (!SharedData.Instance.isCollaborateAllowed)
            {
                ((App)Application.Current).displayZoomAlert();
            }
            return SharedData.Instance.isCollaborateAllowed;
        }

        /// <summary>
        /// NOT_SUPPORTED means the PBX does not allow collaboration for this user.
        /// </summary>
        private bool isCollaborationResponseOk(JObject response)
        {
            if ((string)response["err"] == "NOT_SUPPORTED")
            {
                ((App)Application.Current).displayZoomAlert();
            }
            return isResponseOk(response);
        }
    }
}
