// Stand-in for the PBX's conference service (calls area). INFO "conference" {callId, callIds} joins the
// user's calls into one conference: the user keeps the leg of callId (its id is the conference id), the
// user's other legs end, and every other party stays connected to the conference bridge, which takes the user's
// place in the party's call (so the party's call log keeps its direction and peer). The answer lists
// the participants; a participant leaving is told to the user by NOTIFY {"type":"CONFERENCE","callId","alias"},
// and the conference ends with its last participant. A user entry with "conference": false is refused.
// INFO "getSnapShotDevice" lists the user's current calls: {"calls":[{"alias": the other party, "callid"}]}.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        class Conference
        {
            public string User;
            public PbxCall Host;
            public readonly List<Leg> Joined = new List<Leg>();
        }

        readonly List<Conference> conferences = new List<Conference>();

        partial void RegisterCalls()
        {
            OnInfo("conference", conference);
            OnInfo("getSnapShotDevice", (s, r) => new JObject { ["calls"] = new JArray(calls.Where(c => c.To != "tr87")
                .SelectMany(c => new[] { c.A, c.B }).Where(l => l?.S?.UserName == s.UserName)
                .Select(l => new JObject { ["alias"] = l.Other.Party, ["callid"] = l.Call.Id })) });
            CallEnded += conferenceCallEnded;
        }

        JObject conference(Session s, JObject req)
        {
            if ((bool?)s.User["conference"] == false) return new JObject { ["err"] = "NOT_SUPPORTED" };
            var legs = req["callIds"].Select(id => calls.FirstOrDefault(c => c.Id == (string)id))
                .Select(c => c?.A.S == s ? c.A : c?.B?.S == s ? c.B : null).ToList();
            var host = legs.FirstOrDefault(l => l?.Call.Id == (string)req["callId"]);
            if (host == null || legs.Count < 2 || legs.Any(l => l == null || !l.Call.Answered)) return new JObject { ["err"] = "NO_DATA" };
            var conf = new Conference { User = s.UserName, Host = host.Call };
            foreach (var leg in legs)
            {
                var party = leg.Other;
                var bridge = new Leg { Party = "conference", Name = "Conference" };
                if (leg == host)
                {
                    if (host.Call.A == party) host.Call.A = bridge; else host.Call.B = bridge;
                    bridge.Call = host.Call;
                }
                else if (calls.Remove(leg.Call)) tell(leg, "End", new JObject { ["reason"] = "None" });
                var me = new Leg { Party = s.UserName, Name = "Conference" };
                var joined = new PbxCall { Id = "c" + ++callSeq, A = leg.Call.A == leg ? me : party, B = leg.Call.A == leg ? party : me,
                    To = "conference", Video = leg.Call.Video, Answered = true, Created = leg.Call.Created };
                me.Call = party.Call = joined;
                party.Held = false;
                calls.Add(joined);
                conf.Joined.Add(party);
                tell(party, "StreamsRunning", new JObject { ["remote"] = me.Address(port) });
            }
            host.Held = false;
            tell(host, "StreamsRunning");
            conferences.Add(conf);
            var participants = conf.Joined.Select(l => l.Party).ToList();
            Log($"CONFERENCE {conf.Host.Id} of {s.UserName} with {string.Join(", ", participants)}");
            return new JObject { ["participants"] = new JArray(participants) };
        }

        /// <summary>The user leaving ends the conference; a participant leaving is told, and the last one ends it.</summary>
        void conferenceCallEnded(CallRecord record)
        {
            var conf = conferences.FirstOrDefault(c => c.Host.Id == record.Id);
            if (conf != null)
            {
                conferences.Remove(conf);
                foreach (var l in conf.Joined.ToList()) end(l.Call, l.Other, "None");
                return;
            }
            conf = conferences.FirstOrDefault(c => c.Joined.Any(j => j.Call.Id == record.Id));
            if (conf == null) return;
            var left = conf.Joined.First(j => j.Call.Id == record.Id);
            conf.Joined.Remove(left);
            Log($"CONFERENCE {conf.Host.Id}: {left.Party} left");
            Notify(conf.User, new JObject { ["type"] = "CONFERENCE", ["callId"] = conf.Host.Id, ["alias"] = left.Party });
            if (conf.Joined.Count == 0)
            {
                conferences.Remove(conf);
                end(conf.Host, conf.Host.A.S == null ? conf.Host.A : conf.Host.B, "None");
            }
        }
    }
}
