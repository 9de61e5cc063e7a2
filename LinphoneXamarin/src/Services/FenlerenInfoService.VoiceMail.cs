using System;
using System.Collections.Generic;
using System.Linq;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;
using Newtonsoft.Json.Linq;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The voicemail side of the info service: the mailbox list, a message's audio and the save and
    /// delete commands, answered to vMMessagesListener (the voicemail page while it is shown), and
    /// the message-waiting NOTIFY. Result codes given to the listener are 0 when the PBX did it,
    /// otherwise the PBX's InfoErr + 1; a BUSY answer goes to onBusy instead.
    /// </summary>
    public partial class FenlerenInfoService
    {
        public IVMMessagesListener vMMessagesListener;

        partial void registerVoiceMailHandlers()
        {
            eventHandlers[LaunchAction.ISSUE_MWI.ToString()] = onMessageWaiting;
        }

        public void getVmMessages()
        {
            sendInfoRequest("vmList", null, r =>
            {
                if (isVmBusy(r))
                    return;
                List<MyVmMessage> messages = (r["messages"] ?? new JArray()).Select(m => new MyVmMessage
                {
                    id = (string)m["id"],
                    from = (string)m["from"],
                    name = (string)m["name"],
                    time = TimeHelper.Instance.FromUnixTime((long)m["time"]),
                    duration = (int)m["duration"],
                    status = m["status"].ToObject<VmMessageStatus>(),
                }).OrderByDescending(m => m.time).ToList();
                vMMessagesListener?.onVmMessageListChanged(messages);
            });
        }

        public void getVmAudioMessage(string messageID)
        {
            sendInfoRequest("vmAudio", new JObject { ["messageId"] = messageID }, r =>
            {
                if (!isVmBusy(r))
                    vMMessagesListener?.onVMAudioMessageResponed(vmResultCode(r), messageID, (string)r["audio"]);
            });
        }

        /// <summary>
        /// status SAVED keeps the message as saved, DELETED removes it from the mailbox.
        /// </summary>
        public void sendVmCommand(string messageID, VmMessageStatus status)
        {
            sendInfoRequest("vmCommand", new JObject { ["messageId"] = messageID, ["status"] = status.ToString() }, r =>
            {
                if (!isVmBusy(r))
                    vMMessagesListener?.onCommandResponed(vmResultCode(r));
            });
        }

        private static int vmResultCode(JObject response)
        {
            string err = (string)response["err"];
            return err == null ? 0 : (int)Enum.Parse<InfoErr>(err) + 1;
        }

        private bool isVmBusy(JObject response)
        {
            if ((string)response["err"] != InfoErr.BUSY.ToString())
                return false;
            addLog("voicemail: " + response["response"] + " answered BUSY");
            vMMessagesListener?.onBusy(vmResultCode(response));
            return true;
        }

        /// <summary>
        /// The PBX tells which mailbox has how many new messages; a shown list is fetched again.
        /// </summary>
        private void onMessageWaiting(JObject body)
        {
            MyFileSystem.Instance.saveVMID((string)body["vmId"]);
            MyFileSystem.Instance.saveVMCounter((int)body["counter"]);
            if (vMMessagesListener != null)
                getVmMessages();
        }
    }
}
