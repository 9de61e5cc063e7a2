// Stand-in for the VoIP library's Call: each operation is one JSON line to the PBX stand-in, which
// answers with the call's next states (see Core.cs). No media: audio and video are flags.
using System;
using Newtonsoft.Json.Linq;

namespace Linphone
{
    public class Call
    {
        readonly Core core;
        internal Link link;
        internal string leg;
        bool ended, updateAnswered, updateDeferred;

        internal Call(Core core, CallDir dir, Address remote)
        {
            this.core = core; RemoteAddress = remote;
            State = dir == CallDir.Outgoing ? CallState.OutgoingInit : CallState.Idle;
        }

        public CallState State { get; internal set; }
        public Address RemoteAddress { get; private set; }
        public CallLog CallLog { get; } = new CallLog();
        public CallParams RemoteParams { get; } = new CallParams();
        public CallParams CurrentParams { get; } = new CallParams();
        public Reason Reason { get; internal set; }
        public bool MicrophoneMuted { get; set; }

        internal JObject msg(string type) => Core.Msg(type, "call", leg);

        void send(string type, string key = null, JToken value = null)
        {
            var m = msg(type);
            if (key != null) m[key] = value;
            link?.Send(m);
        }

        /// <summary>A "call" line from the PBX: the call's next state, with what changed.</summary>
        internal void onState(JObject m)
        {
            var s = Enum.Parse<CallState>((string)m["state"]);
            if (m["remote"] != null) RemoteAddress = Address.Parse((string)m["remote"]);
            if (m["id"] != null) CallLog.CallId = (string)m["id"];
            if (m["reason"] != null) Reason = Enum.Parse<Reason>((string)m["reason"]);
            if (m["video"] != null)
            {
                bool video = (bool)m["video"];
                if (s == CallState.IncomingReceived || s == CallState.UpdatedByRemote) RemoteParams.VideoEnabled = video;
                else CurrentParams.VideoEnabled = RemoteParams.VideoEnabled = video;
            }
            if (s == CallState.End || s == CallState.Error) end(s);
            else if (s == CallState.UpdatedByRemote)
            {
                updateAnswered = updateDeferred = false;
                core.callState(this, s, "Call updated by remote", () => { if (!updateDeferred) AcceptUpdate(null); });
            }
            else core.callState(this, s, s.ToString());
        }

        internal void end(CallState s)
        {
            if (ended) return;
            ended = true;
            core.callState(this, s, s == CallState.Error ? "Call failed: " + Reason : "Call ended");
            core.callState(this, CallState.Released, "Call released");
        }

        public void AcceptWithParams(CallParams p)
        {
            if (State != CallState.IncomingReceived) return;
            send("accept", "video", (p?.VideoEnabled ?? false) && RemoteParams.VideoEnabled);
        }

        public void Decline(Reason reason) => send("decline", "reason", reason.ToString());

        public void Terminate()
        {
            if (State == CallState.IncomingReceived) Decline(Reason.Declined); else send("bye");
        }

        public void Pause()
        {
            if (State != CallState.StreamsRunning && State != CallState.PausedByRemote) return;
            core.callState(this, CallState.Pausing, "Pausing call");
            send("hold");
        }

        public void Resume()
        {
            if (State != CallState.Paused) return;
            core.callState(this, CallState.Resuming, "Resuming call");
            send("resume");
        }

        public void SendDtmf(char dtmf) => send("dtmf", "digit", dtmf.ToString());
        /// <summary>
        /// Only the target's user name is sent; the library refers to the full address.
        /// </summary>
        public void TransferTo(Address referTo) => send("refer", "to", referTo.Username);
        public void TransferToAnother(Call dest) => send("refer", "replaces", dest.leg);

        /// <summary>Re-INVITE: the other side gets UpdatedByRemote; both end in StreamsRunning with the agreed video.</summary>
        public void Update(CallParams p)
        {
            core.callState(this, CallState.Updating, "Updating call");
            send("update", "video", p.VideoEnabled);
        }

        /// <summary>Keeps a re-INVITE waiting (UpdatedByRemote) until the app calls AcceptUpdate.</summary>
        public void DeferUpdate() => updateDeferred = true;

        /// <summary>Answers a re-INVITE; called by the engine itself after the UpdatedByRemote callback unless deferred.</summary>
        public void AcceptUpdate(CallParams p)
        {
            if (State != CallState.UpdatedByRemote || updateAnswered) return;
            updateAnswered = true;
            send("updateok", "video", p?.VideoEnabled ?? RemoteParams.VideoEnabled);
        }

        public InfoMessage CreateInfoMessage() => new InfoMessage();

        public void SendInfoMessage(InfoMessage info) => send("info", "body", info.Content?.Utf8Text);
    }
}
