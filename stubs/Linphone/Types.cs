// Stand-in for the VoIP library's C# wrapper (Linphone SDK): enums and small value types with the
// real library's names. No SIP and no media; Core.cs carries everything to the PBX stand-in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linphone
{
    public enum CallState { Idle, IncomingReceived, PushIncomingReceived, OutgoingInit, OutgoingProgress, OutgoingRinging,
        OutgoingEarlyMedia, Connected, StreamsRunning, Pausing, Paused, Resuming, Referred, Error, End, PausedByRemote,
        UpdatedByRemote, IncomingEarlyMedia, Updating, Released, EarlyUpdatedByRemote, EarlyUpdating }
    public enum RegistrationState { None, Progress, Ok, Cleared, Failed, Refreshing }
    public enum SubscriptionState { None, OutgoingProgress, IncomingReceived, Pending, Active, Terminated, Error, Expiring }
    public enum Reason { None, NoResponse, Forbidden, Declined, NotFound, NotAnswered, Busy, UnsupportedContent, BadEvent,
        IOError, DoNotDisturb, Unauthorized, NotAcceptable, NoMatch, MovedPermanently, Gone, TemporarilyUnavailable,
        AddressIncomplete, NotImplemented, BadGateway, SessionIntervalTooSmall, ServerTimeout, Unknown, Transferred }
    public enum CallDir { Outgoing, Incoming }
    public enum CallStatus { Success, Aborted, Missed, Declined }
    public enum ChatMessageState { Idle, InProgress, Delivered, NotDelivered, FileTransferError, FileTransferDone, DeliveredToUser, Displayed }
    public enum AudioDeviceType { Unknown, Microphone, Earpiece, Speaker, Bluetooth, BluetoothA2DP, Telephony, AuxLine,
        GenericUsb, Headset, Headphones }
    [Flags] public enum AudioDeviceCapabilities { CapabilityRecord = 1, CapabilityPlay = 2 }

    public class Factory
    {
        public static Factory Instance { get; } = new Factory();
        public Core CreateCore(string configPath, string factoryConfigPath, IntPtr systemContext) => new Core();
        public CoreListener CreateCoreListener() => new CoreListener();
        public ChatMessageListener CreateChatMessageListener() => new ChatMessageListener();
        public Address CreateAddress(string address) => Address.Parse(address);
        public AuthInfo CreateAuthInfo(string username, string userid, string passwd, string ha1, string realm, string domain)
            => new AuthInfo { Username = username, Password = passwd, Domain = domain };
        public Content CreateContent() => new Content();
    }

    public class CoreListener
    {
        public Action<Core, ProxyConfig, RegistrationState, string> OnRegistrationStateChanged;
        public Action<Core, Call, CallState, string> OnCallStateChanged;
        public Action<Core, Call, InfoMessage> OnInfoReceived;
        public Action<Core, ChatRoom, ChatMessage> OnMessageReceived;
        public Action<Core, Event, string, Content> OnNotifyReceived;
        public Action<Core, Event, SubscriptionState> OnSubscriptionStateChanged;
        public Action<Core, AudioDevice> OnAudioDeviceChanged;
        public Action<Core, Call, int> OnDtmfReceived;
        public Action<Core, Call, CallState> OnTransferStateChanged;
    }

    public class ChatMessageListener
    {
        public Action<ChatMessage, ChatMessageState> OnMsgStateChanged;
    }

    /// <summary>A SIP address: [“Display Name” ]&lt;sip:user@domain:port;params&gt;.</summary>
    public class Address
    {
        public string Username { get; set; }
        public string Domain { get; set; }
        public int Port { get; set; }
        public string DisplayName { get; set; }

        internal static Address Parse(string text)
        {
            string s = text?.Trim() ?? "";
            var a = new Address();
            int lt = s.IndexOf('<');
            if (lt >= 0)
            {
                a.DisplayName = s.Substring(0, lt).Trim().Trim('"');
                s = s.Substring(lt + 1).TrimEnd('>');
            }
            if (string.IsNullOrEmpty(a.DisplayName)) a.DisplayName = null;
            if (!s.StartsWith("sip:") && !s.StartsWith("sips:")) return null;
            s = s.Substring(s.IndexOf(':') + 1).Split(';')[0];
            int at = s.IndexOf('@');
            if (at >= 0) { a.Username = s.Substring(0, at); s = s.Substring(at + 1); }
            int colon = s.LastIndexOf(':');
            if (colon >= 0 && int.TryParse(s.Substring(colon + 1), out int port)) { a.Port = port; s = s.Substring(0, colon); }
            a.Domain = s;
            return s.Length == 0 ? null : a;
        }

        public string AsStringUriOnly() => "sip:" + (Username != null ? Username + "@" : "") + Domain + (Port > 0 ? ":" + Port : "");
        public string AsString() => DisplayName == null ? AsStringUriOnly() : "\"" + DisplayName + "\" <" + AsStringUriOnly() + ">";
        public Address Clone() => (Address)MemberwiseClone();
        public override string ToString() => AsString();
    }

    public class AuthInfo
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
    }

    public class NatPolicy
    {
        public bool StunEnabled { get; set; }
        public bool IceEnabled { get; set; }
        public string StunServer { get; set; }
    }

    public class CallParams
    {
        internal Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public bool VideoEnabled { get; set; }
        public void AddCustomHeader(string name, string value) => Headers[name] = value;
        public string GetCustomHeader(string name) => Headers.TryGetValue(name, out string v) ? v : null;
        internal CallParams Copy() => new CallParams { VideoEnabled = VideoEnabled, Headers = new Dictionary<string, string>(Headers, StringComparer.OrdinalIgnoreCase) };
    }

    public class Content
    {
        public string Type { get; set; }
        public string Subtype { get; set; }
        public string Utf8Text { get; set; }
    }

    public class InfoMessage
    {
        internal Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Content Content { get; set; }
        public void AddHeader(string name, string value) => Headers[name] = value;
        public string GetHeader(string name) => Headers.TryGetValue(name, out string v) ? v : null;
    }

    public class AudioDevice
    {
        internal AudioDevice(string name, AudioDeviceType type, AudioDeviceCapabilities caps)
        {
            Id = name.ToLowerInvariant(); DeviceName = name; Type = type; Capabilities = caps;
        }
        public string Id { get; }
        public string DeviceName { get; }
        public AudioDeviceType Type { get; }
        public AudioDeviceCapabilities Capabilities { get; }
    }

    public class CallLog
    {
        readonly Call call;
        internal CallLog(Call call, CallDir dir) { this.call = call; Dir = dir; StartDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        public string CallId { get; internal set; }
        public long StartDate { get; }
        public int Duration => call.Duration;
        public CallDir Dir { get; }
        public CallStatus Status => call.status();
    }

    /// <summary>An outgoing subscription (SUBSCRIBE) and the NOTIFYs that arrive on it.</summary>
    public class Event
    {
        readonly Core core;
        internal Link link;
        internal string id;
        internal Event(Core core, string name, Address resource) { this.core = core; Name = name; Resource = resource; }
        public string Name { get; }
        public Address Resource { get; }
        public SubscriptionState State { get; internal set; }
        public void Terminate()
        {
            if (State == SubscriptionState.Terminated) return;
            link?.Send(Core.Msg("unsubscribe", "sub", id));
            core.subState(this, SubscriptionState.Terminated);
        }
    }

    public class ProxyConfig
    {
        readonly Core core;
        internal Link link;
        internal DateTime? deadline;
        internal ProxyConfig(Core core) { this.core = core; }
        public string ServerAddr { get; set; }
        public Address IdentityAddress { get; set; }
        public bool RegisterEnabled { get; set; }
        public int Expires { get; set; } = 3600;
        public RegistrationState State { get; internal set; }
        public Reason Error { get; internal set; }
        public string Domain => IdentityAddress?.Domain ?? Address.Parse(ServerAddr)?.Domain;
        internal string user => IdentityAddress?.Username;
        public void Edit() { }
        /// <summary>Applies the edit: registers when enabled and not registered, unregisters when disabled.</summary>
        public void Done()
        {
            if (!core.ProxyConfigList.Contains(this)) return;
            bool on = State == RegistrationState.Ok || State == RegistrationState.Progress || State == RegistrationState.Refreshing;
            if (RegisterEnabled != on) core.register(this, RegisterEnabled);
        }
        public void RefreshRegister() { if (RegisterEnabled) core.register(this, true); }
    }
}
