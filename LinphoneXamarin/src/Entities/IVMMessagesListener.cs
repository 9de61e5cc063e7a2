/*
 * Voicemail listener for the message list, command result codes, audio content per message ID, and
 * busy errors; the playback-end callback has EventHandler's sender and EventArgs shape.
 */
using System;
using System.Collections.Generic;

namespace LinphoneXamarin.Entities
{
    public interface IVMMessagesListener
    {
        void onVmMessageListChanged(List<MyVmMessage> VmMessages);
        void onCommandResponed(int resultcode);

        void onVMAudioMessageResponed(int errCode,string messageID,string audioContent);
        void onBusy(int errCode);
        void PlaybackEndedListener(object sender, EventArgs e);
    }
}
