/*
 * Instant message listener for receipt with its destination, edits by ID with a read flag and new
 * text, read-all, arrival of a message ID, send errors and deletion.
 */
using LinphoneXamarin.Util;

namespace LinphoneXamarin.Entities
{
    public interface MYImMessagesListener
    {
        void onMessageRecieved(MyMessage myMessage, MySendRequestHelper.Destination d);

        void onMessageChanged(string myMessageId, bool isRead, string newText);

        void onMessagesRead();

        void onMessageIdRecieved(string messageId);
        void onMessageSendErr(InfoErr err);
        void onMessageDeleted();
    }
}
