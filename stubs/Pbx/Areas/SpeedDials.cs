// Stand-in for the company PBX (speed dials and collaboration): each user's speed-dial grid and
// feature-button statuses (users[].speedDials), the schedule list (top-level "schedules"), feature
// commands, the personal collaboration link, collaboration offers between the parties of a call
// (users[].collaborationAllowed, as at login) and the collaboration server's HTTP join endpoint.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        /// <summary>Offers waiting for an answer: the offered user -> the offering party.</summary>
        readonly Dictionary<string, string> collabOffers = new Dictionary<string, string>();
        /// <summary>The FeatureButtonStatus names the app reads.</summary>
        static readonly string[] featureStatuses = { "None", "Inactive", "Idle", "Busy", "IncomingA", "IncomingB", "FlashRed", "ConferenceA", "ConferenceB" };

        string personalLink(string user) => $"http://127.0.0.1:{port + 1}/join/{user}";

        partial void RegisterSpeedDials()
        {
            OnInfo("getSpeedDials", (s, r) => new JObject { ["speedDials"] = s.User["speedDials"] ?? new JArray() });
            OnInfo("uploadSpeedDials", (s, r) =>
            {
                s.User["speedDials"] = r["speedDials"];
                Log($"SPEEDDIALS {s.UserName}: " + string.Join(", ", r["speedDials"].Select(d => $"{d["position"]} {d["Label"]}")));
                return new JObject();
            });
            OnInfo("getScheduleList", (s, r) => new JObject { ["schedules"] = Dir.Root["schedules"] ?? new JArray() });
            OnInfo("featureCommand", (s, r) =>
            {
                Log($"FEATURE {r["type"]} from {s.UserName} position {r["position"]} {r["number"]}".TrimEnd());
                return new JObject();
            });
            OnInfo("getPersonalCollabLink", (s, r) => collabAllowed(s) ?? new JObject { ["link"] = personalLink(s.UserName) });
            OnInfo("startCollaboration", (s, r) =>
            {
                var err = collabAllowed(s);
                if (err != null) return err;
                var leg = calls.FirstOrDefault(c => c.Id == (string)r["callId"])?.A;
                leg = leg?.Party == s.UserName ? leg.Other : leg;
                if (leg == null) return new JObject { ["err"] = "NO_DATA" };
                offer(s.UserName, leg.Party);
                return new JObject { ["link"] = personalLink(s.UserName) };
            });
            OnInfo("collabOfferStatus", (s, r) =>
            {
                if (!collabOffers.Remove(s.UserName, out string from)) return new JObject { ["err"] = "NO_DATA" };
                Log($"COLLAB {r["status"]} by {s.UserName} (offer from {from})");
                Notify(from, new JObject { ["type"] = "OFFER_COLLAB_STATUS", ["status"] = r["status"], ["from"] = Dir.NameOf(s.UserName) });
                return new JObject();
            });
            CallEnded += c =>
            {
                foreach (var (to, from) in new[] { (c.To, c.From), (c.From, c.To) })
                    if (collabOffers.TryGetValue(to, out string f) && f == from)
                    {
                        collabOffers.Remove(to);
                        Notify(to, new JObject { ["type"] = "COLLAB_CANCELD" });
                    }
            };
            OnHttp("/join/", (path, body) => $"http://127.0.0.1:{port + 1}/meeting/{body}");
            OnCommand("feature", "feature <user> <position> <FeatureButtonStatus>", a =>
            {
                var dial = (Dir.FindUser(a[0])?["speedDials"] as JArray)?.FirstOrDefault(d => (string)d["position"] == a[1])
                    ?? throw new System.Exception($"{a[0]} has no speed dial at {a[1]}");
                if (!featureStatuses.Contains(a[2])) throw new System.Exception(a[2] + " is not a FeatureButtonStatus");
                dial["Status"] = a[2];
                Notify(a[0], new JObject { ["type"] = "FEATUREBUTTONS", ["buttons"] = new JArray(new JObject { ["position"] = int.Parse(a[1]), ["status"] = a[2] }) });
            });
            OnCommand("collab", "collab <fromUser> <toUser>   (a collaboration offer during their call)", a => offer(a[0], a[1]));
        }

        /// <summary>Null when the user may collaborate, else the NOT_SUPPORTED answer.</summary>
        JObject collabAllowed(Session s) => (bool?)s.User["collaborationAllowed"] ?? true ? null : new JObject { ["err"] = "NOT_SUPPORTED" };

        /// <summary>Offers collaboration to a user's app; a party with no app, or not allowed to collaborate, cannot take it.</summary>
        void offer(string from, string to)
        {
            if (!SessionsOf(to).Any() || (bool?)Dir.FindUser(to)["collaborationAllowed"] == false)
            {
                Notify(from, new JObject { ["type"] = "COLLABORATION_ERR", ["reason"] = Dir.NameOf(to) + " cannot collaborate" });
                return;
            }
            collabOffers[to] = from;
            Log($"COLLAB offer from {from} to {to}");
            Notify(to, new JObject { ["type"] = "OFFER_COLLAB_REQUEST", ["from"] = Dir.NameOf(from) ?? from });
        }
    }
}
