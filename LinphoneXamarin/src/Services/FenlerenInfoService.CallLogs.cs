using System;
using System.Collections.Generic;
using LinphoneXamarin.Entities;
using Newtonsoft.Json.Linq;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The call-log side of the info service: pages of the user's call log asked of the PBX, and
    /// the PBX's "CALL_LOG" event for a call it has just recorded.
    /// </summary>
    public partial class FenlerenInfoService
    {
        public CalllogListener calllogListener;

        partial void registerCallLogsHandlers()
        {
            eventHandlers["CALL_LOG"] = onCallLogEvent;
            infoProcessSteps.Add(() => getCallLogs(0, true));
        }

        /// <summary>
        /// Asks for page chunk (0 is the newest); the answer reaches calllogListener. A page past
        /// the last one is answered NO_DATA. isInfoProcess: this is the after-login step, which
        /// continues when the answer is in.
        /// </summary>
        public void getCallLogs(int chunk, bool isInfoProcess)
        {
            addLog("getCallLogs chunk " + chunk);
            sendInfoRequest("callLogs", new JObject { ["chunk"] = chunk }, response =>
            {
                string err = (string)response["err"];
                if (err == null)
                {
                    List<MyCallLog> callLogs = new List<MyCallLog>();
                    foreach (JObject entry in (JArray)response["callLogs"])
                    {
                        callLogs.Add(toCallLog(entry));
                    }
                    CallLogService.Instance.setCallLogs(chunk, callLogs);
                    calllogListener?.onCallLogListChanged();
                }
                else
                {
                    addLog("getCallLogs chunk " + chunk + ": " + err);
                    calllogListener?.onCallLogRequestError((InfoErr)Enum.Parse(typeof(InfoErr), err));
                }
                continueInfoProcess(isInfoProcess);
            });
        }

        private void onCallLogEvent(JObject body)
        {
            CallLogService.Instance.addCallLog(toCallLog((JObject)body["callLog"]));
            calllogListener?.onCallLogListChanged();
        }

        /// <summary>
        /// An entry of the PBX's call log; its contact (none for a number the directory lacks)
        /// joins the known contacts, so presence, favourite and photo follow them.
        /// </summary>
        private MyCallLog toCallLog(JObject entry)
        {
            JToken contact = entry["contact"];
            entry.Remove("contact");
            MyCallLog callLog = entry.ToObject<MyCallLog>();
            if (contact is JObject)
            {
                callLog.contact = ContactService.Instance.updateContact(contact.ToObject<BaseContact>());
            }
            return callLog;
        }
    }
}
