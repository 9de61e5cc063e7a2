// Stand-in for the company PBX (calls): a B2BUA with one leg per party. An app's leg gets the call's
// states as "call" lines; a leg with no session is played by the PBX itself (a directory number, a
// simulated phone from the `call` command, or the tr87 session that the PBX answers).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    class Leg
    {
        public Session S;
        public string Id, Party, Name;
        public bool Held;
        public PbxCall Call;
        public Leg Other => Call.A == this ? Call.B : Call.A;
        public string Address(int port) => (Name == null ? "" : "\"" + Name + "\" ") + $"<sip:{Party}@127.0.0.1:{port}>";
    }

    class PbxCall
    {
        public string Id, To;
        public Leg A, B, Transferor;
        public bool Video, Answered;
        public DateTime Created = DateTime.Now;
    }

    public partial class PbxServer
    {
        readonly List<PbxCall> calls = new List<PbxCall>();
        int callSeq, legSeq;

        void tell(Leg l, string state, JObject extra = null)
        {
            if (l?.S == null) return;
            var m = new JObject { ["t"] = "call", ["call"] = l.Id, ["id"] = l.Call.Id, ["state"] = state };
            if (extra != null) m.Merge(extra);
            l.S.Conn.Send(m);
        }

        void tellTransfer(Leg l, string state)
        {
            l?.S?.Conn.Send(new JObject { ["t"] = "transfer", ["call"] = l.Id, ["state"] = state });
        }

        void invite(Conn conn, Session s, JObject m)
        {
            if (s?.Registered != true)
            {
                conn.Send(new JObject { ["t"] = "call", ["call"] = m["call"], ["state"] = "Error", ["reason"] = "Forbidden" });
                return;
            }
            var a = new Leg { S = s, Id = (string)m["call"], Party = s.UserName, Name = (string)s.User["displayName"] };
            start(a, (string)m["to"], (bool?)m["video"] ?? false, null);
        }

        /// <summary>Routes a new call from leg a: tr87, a registered user (by name or alias), a directory number.</summary>
        PbxCall start(Leg a, string to, bool video, Leg transferor)
        {
            var call = new PbxCall { Id = "c" + ++callSeq, A = a, To = to, Video = video, Transferor = transferor };
            a.Call = call;
            calls.Add(call);
            Log($"CALL {call.Id} {a.Party} -> {to}{(video ? " video" : "")}");
            tell(a, "OutgoingProgress", new JObject { ["remote"] = $"<sip:{to}@127.0.0.1:{port}>" });
            var user = Dir.FindByNumber(to);
            var number = to == "tr87" ? new JObject { ["name"] = "TR87", ["behaviour"] = "answer" } : Dir.FindNumber(to);
            if (user != null)
            {
                var s = SessionsOf((string)user["userName"]).FirstOrDefault();
                if (s == null) end(call, null, "TemporarilyUnavailable");
                else if ((string)user["presence"] == "DND") end(call, null, "Busy");
                else
                {
                    call.B = new Leg { S = s, Id = "p" + ++legSeq, Party = s.UserName, Name = (string)user["displayName"], Call = call };
                    tell(call.B, "IncomingReceived", new JObject { ["remote"] = a.Address(port), ["video"] = video });
                    ring(call);
                }
            }
            else if (number != null)
            {
                call.B = new Leg { Party = to, Name = (string)number["name"], Call = call };
                switch ((string)number["behaviour"])
                {
                    case "busy": end(call, null, "Busy"); break;
                    case "reject": end(call, null, "Declined"); break;
                    case "answer": ring(call); answer(call, video); break;
                    default: ring(call); break;
                }
            }
            else end(call, null, "NotFound");
            return call;
        }

        void ring(PbxCall call)
        {
            tell(call.A, "OutgoingRinging", new JObject { ["remote"] = call.B.Address(port) });
            Log($"CALL {call.Id} ringing {call.B.Party}");
        }

        void answer(PbxCall call, bool video)
        {
            call.Answered = true;
            call.Video = video;
            foreach (var l in new[] { call.A, call.B })
            {
                tell(l, "Connected", new JObject { ["video"] = video });
                tell(l, "StreamsRunning", new JObject { ["video"] = video });
            }
            Log($"CALL {call.Id} answered{(video ? " video" : "")}");
            if (call.Transferor == null) return;
            tellTransfer(call.Transferor, "Connected");
            end(call.Transferor.Call, call.Transferor, "None");
        }

        /// <summary>Ends the call for both legs but <paramref name="spare"/> (a leg that lives on in another call).</summary>
        void end(PbxCall call, Leg by, string reason, Leg spare = null)
        {
            if (!calls.Remove(call)) return;
            foreach (var l in new[] { call.A, call.B })
                if (l != spare) tell(l, !call.Answered && l == call.A && by != l ? "Error" : "End", new JObject { ["reason"] = reason });
            Log($"CALL {call.Id} ended ({reason})");
            if (call.Transferor != null && !call.Answered) tellTransfer(call.Transferor, "Error");
            if (call.To != "tr87")
                CallEnded?.Invoke(new CallRecord
                {
                    Id = call.Id, From = call.A.Party, To = call.B?.Party ?? call.To,
                    Start = new DateTimeOffset(call.Created).ToUnixTimeSeconds(), Answered = call.Answered,
                });
        }

        void hold(Leg leg, bool on)
        {
            if (!leg.Call.Answered) return;
            leg.Held = on;
            var other = leg.Other;
            tell(leg, on ? "Paused" : other.Held ? "PausedByRemote" : "StreamsRunning");
            if (!other.Held) tell(other, on ? "PausedByRemote" : "StreamsRunning");
            Log($"CALL {leg.Call.Id} {(on ? "held" : "resumed")} by {leg.Party}");
        }

        void updated(PbxCall call, bool video)
        {
            call.Video = video;
            foreach (var l in new[] { call.A, call.B }) tell(l, "StreamsRunning", new JObject { ["video"] = video });
            Log($"CALL {call.Id} video {(video ? "on" : "off")}");
        }

        void callRequest(Leg leg, JObject m)
        {
            var call = leg.Call;
            var other = leg.Other;
            bool video = (bool?)m["video"] ?? false;
            switch ((string)m["t"])
            {
                case "accept": if (leg == call.B && !call.Answered) answer(call, video && call.Video); break;
                case "decline": end(call, leg, (string)m["reason"] ?? "Declined"); break;
                case "bye": end(call, leg, "None"); break;
                case "hold": hold(leg, true); break;
                case "resume": hold(leg, false); break;
                case "update":
                    if (other?.S != null) tell(other, "UpdatedByRemote", new JObject { ["video"] = video });
                    else updated(call, video);
                    break;
                case "updateok": updated(call, video); break;
                case "dtmf": Log($"DTMF {m["digit"]} from {leg.Party} in call {call.Id}"); break;
                case "info": if (call.To == "tr87") tr87Info(leg, m); break;
                case "refer": transfer(leg, (string)m["to"], (string)m["replaces"]); break;
            }
        }

        /// <summary>REFER from leg t: blind (to a number) or attended (replacing t's other call).</summary>
        void transfer(Leg t, string to, string replaces)
        {
            var r = t.Other;
            if (r == null || !t.Call.Answered) { tellTransfer(t, "Error"); return; }
            tellTransfer(t, "OutgoingProgress");
            Log($"TRANSFER {r.Party} by {t.Party} to {to ?? "call " + replaces}");
            if (to != null)
            {
                var leg = new Leg { S = r.S, Id = "p" + ++legSeq, Party = r.Party, Name = r.Name };
                start(leg, to, t.Call.Video, t);
                return;
            }
            var t2 = legOf(t.S.Conn, replaces);
            var r2 = t2?.Other;
            if (r2 == null || t2 == t) { tellTransfer(t, "Error"); return; }
            tellTransfer(t, "Connected");
            var joined = new PbxCall { Id = "c" + ++callSeq, A = r, B = r2, To = r2.Party, Answered = true };
            end(t.Call, t, "None", r);
            end(t2.Call, t2, "None", r2);
            r.Call = r2.Call = joined;
            r.Held = r2.Held = false;
            calls.Add(joined);
            tell(r, "StreamsRunning", new JObject { ["remote"] = r2.Address(port) });
            tell(r2, "StreamsRunning", new JObject { ["remote"] = r.Address(port) });
            Log($"CALL {joined.Id} {r.Party} -> {r2.Party} connected by transfer");
        }

        /// <summary>The app's leg with this id on that engine connection.</summary>
        Leg legOf(Conn conn, string id) => calls.SelectMany(c => new[] { c.A, c.B }).FirstOrDefault(l => l?.S?.Conn == conn && l.Id == id);

        PbxCall findCall(string key)
        {
            return calls.FirstOrDefault(c => c.Id == key)
                ?? calls.FirstOrDefault(c => c.To != "tr87" && (c.A.Party == key || c.B?.Party == key))
                ?? throw new Exception("no call " + key);
        }

        /// <summary>The leg the PBX plays in that call (a directory number or simulated phone).</summary>
        Leg pbxLeg(string key)
        {
            var call = findCall(key);
            return call.A.S == null ? call.A : call.B?.S == null ? call.B : throw new Exception("both sides of " + call.Id + " are apps");
        }

        void registerCallCommands()
        {
            OnCommand("call", "call <fromUserOrNumber> <toUser> [video]", a =>
                start(new Leg { Party = a[0], Name = Dir.NameOf(a[0]) }, a[1], a.Length > 2 && a[2] == "video", null));
            OnCommand("answer", "answer <callId|user>", a =>
            {
                var leg = pbxLeg(a[0]);
                if (leg.Call.Answered || leg != leg.Call.B) throw new Exception("nothing to answer");
                answer(leg.Call, leg.Call.Video);
            });
            OnCommand("hangup", "hangup <callId|user>", a => { var c = findCall(a[0]); end(c, c.A.S == null ? c.A : c.B, "None"); });
            OnCommand("hold", "hold <callId|user>", a => hold(pbxLeg(a[0]), true));
            OnCommand("resume", "resume <callId|user>", a => hold(pbxLeg(a[0]), false));
        }
    }
}
