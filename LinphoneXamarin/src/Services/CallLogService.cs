using System.Collections.Generic;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// The call-log pages loaded so far, newest first. FenlerenInfoService fills it from the PBX's
    /// answers and events; RecentComponent shows it.
    /// </summary>
    public sealed class CallLogService
    {
        private static CallLogService instance = null;
        private static readonly object padlock = new object();

        public List<MyCallLog> allCallsLog = new List<MyCallLog>();

        private CallLogService()
        {
        }

        public static CallLogService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new CallLogService();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// Page 0 replaces the loaded pages. A later page is appended; an entry already loaded
        /// (the PBX's pages shift when a call is added) is replaced where it is.
        /// </summary>
        public void setCallLogs(int chunk, List<MyCallLog> callLogs)
        {
            if (chunk == 0)
            {
                allCallsLog = new List<MyCallLog>();
            }
            foreach (MyCallLog callLog in callLogs)
            {
                int index = allCallsLog.FindIndex(c => c.id == callLog.id);
                if (index >= 0)
                {
                    allCallsLog[index] = callLog;
                }
                else
                {
                    allCallsLog.Add(callLog);
                }
            }
            addLog($"setCallLogs chunk {chunk}: {callLogs.Count} entries, {allCallsLog.Count} loaded");
        }

        /// <summary>
        /// A call just recorded: its entry goes to the top, in place of the older state of that
        /// entry.
        /// </summary>
        public void addCallLog(MyCallLog callLog)
        {
            allCallsLog.RemoveAll(c => c.id == callLog.id);
            allCallsLog.Insert(0, callLog);
            addLog("addCallLog " + callLog.id);
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "CallLogService");
        }
    }
}
