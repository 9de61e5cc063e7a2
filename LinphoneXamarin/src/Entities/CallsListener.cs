/*
 * Listener that receives the full MyCall list on each call event; only onCallReleased passes no
 * list.
 */
using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    public interface CallsListener
    {
        void onListUpdated(List<MyCall> list);
        void onTransfered(List<MyCall> list);
        void onDelivered(List<MyCall> list);
        void onEstablished(List<MyCall> list);
        void onCallReleased();
        void onCurrentCallChanged(List<MyCall> list);
    }
}
