// Stand-in for the PBX's call history (replaces the server's call-log store): keeps each user's
// calls (the directory's "callLogs" plus the calls this PBX routed), answers the app's "callLogs"
// pages and sends "CALL_LOG" when it records a call of the user.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        const int CALL_LOG_PAGE = 10;
        // userName -> calls, newest first: {"peer","direction","time"[,"recorded"]}
        readonly Dictionary<string, List<JObject>> callLogs = new Dictionary<string, List<JObject>>();
        readonly HashSet<string> callLogsBusy = new HashSet<string>();

        partial void RegisterCallLogs()
        {
            foreach (JObject user in Dir.Users)
                callsOf((string)user["userName"]).AddRange(((user["callLogs"] as JArray) ?? new JArray()).Cast<JObject>()
                    .OrderByDescending(c => (long)c["time"]));
            CallEnded += r =>
            {
                recordCall(r.From, r.To, r.Answered ? "OutGoing" : "OutGoingMissed", r.Start);
                recordCall(r.To, r.From, r.Answered ? "Incoming" : "Missed", r.Start);
            };
            OnInfo("callLogs", (session, request) =>
            {
                string user = session.UserName;
                int chunk = (int)request["chunk"];
                List<JObject> entries = callLogEntries(user);
                Log($"callLogs {user} chunk {chunk}");
                if (callLogsBusy.Remove(user))
                    return new JObject { ["err"] = "BUSY" };
                if (chunk > 0 && chunk * CALL_LOG_PAGE >= entries.Count)
                    return new JObject { ["err"] = "NO_DATA" };
                return new JObject { ["callLogs"] = new JArray(entries.Skip(chunk * CALL_LOG_PAGE).Take(CALL_LOG_PAGE)) };
            });
            OnCommand("calllogbusy", "calllogbusy <user>   answer the user's next call-log page BUSY",
                args => callLogsBusy.Add(args[0]));
        }

        List<JObject> callsOf(string user)
        {
            if (!callLogs.TryGetValue(user, out List<JObject> calls))
                callLogs[user] = calls = new List<JObject>();
            return calls;
        }

        void recordCall(string user, string peer, string direction, long time)
        {
            JObject entry = Dir.FindByNumber(user);
            if (entry == null)
                return;
            user = (string)entry["userName"];
            callsOf(user).Insert(0, new JObject { ["peer"] = peer, ["direction"] = direction, ["time"] = time });
            Log($"call log {user}: {direction} {peer}");
            Notify(user, new JObject { ["type"] = "CALL_LOG", ["callLog"] = callLogEntries(user)[0] });
        }

        // The user's calls as the app's MyCallLog entries: a peer's calls in a row on one day make
        // one entry, whose id stays while newer calls join it.
        List<JObject> callLogEntries(string user)
        {
            var entries = new List<JObject>();
            JObject me = Dir.FindUser(user), entry = null;
            string lastPeer = null;
            DateTime lastDay = DateTime.MinValue;
            foreach (JObject call in callsOf(user))
            {
                string peer = (string)call["peer"];
                long time = (long)call["time"];
                DateTime day = DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime.Date;
                if (entry == null || peer != lastPeer || day != lastDay)
                {
                    JObject peerUser = Dir.FindByNumber(peer);
                    JObject contact = peerUser != null ? contactOf(peerUser, me) : groupOf(peer, me);
                    entry = new JObject
                    {
                        ["contactUserName"] = (string)peerUser?["userName"] ?? peer,
                        ["displayName"] = (string)contact?["displayName"] ?? Dir.NameOf(peer) ?? peer,
                        ["alias"] = (string)contact?["primaryAlias"] ?? peer,
                        ["isRecorded"] = false,
                        ["callsInfo"] = new JArray(),
                        ["contact"] = contact,
                    };
                    entries.Add(entry);
                    lastPeer = peer;
                    lastDay = day;
                }
                ((JArray)entry["callsInfo"]).Add(new JObject { ["callDirection"] = call["direction"], ["time"] = time });
                entry["id"] = peer + "-" + time;
                entry["isRecorded"] = (bool)entry["isRecorded"] || (bool?)call["recorded"] == true;
            }
            return entries;
        }
    }
}
