/*
 * Conference listener: establishment gives the conference call ID with the old call IDs and the
 * participants; a drop gives a call ID and an alias.
 */
using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    public interface MyConferenceCallListener
    {
        void onConferenceEstablished(string conferenceCallId,List<string> oldCallIds, List<string> participate);
        void onParticipateDroped(string callId, string alias);
    }
}
