// Stand-in for the VoIP library's C# wrapper (Linphone SDK): enums and small value types with the
// real library's names. No SIP and no media; Core.cs carries everything to the PBX stand-in.
using System;

namespace Linphone
{
    public enum CallState { Idle, IncomingReceived, OutgoingInit, OutgoingProgress, OutgoingRinging, OutgoingEarlyMedia, Connected,
        StreamsRunning, Pausing, Paused, Resuming, Error, End, PausedByRemote, UpdatedByRemote, IncomingEarlyMedia, Updating, Released }
    public enum RegistrationState { None, Progress, Ok, Cleared, Failed }
    public enum SubscriptionState { OutgoingProgress, Active, Terminated, Error }
    public enum Reason { None, NoResponse, Forbidden, Declined, NotFound, Busy, IOError, Unauthorized, TemporarilyUnavailable }
    public enum CallDir { Outgoing, Incoming }
    public enum ChatMessageState { InProgress, Delivered, NotDelivered, Displayed }
    public enum AudioDeviceType { Microphone, Earpiece, Speaker, Bluetooth, BluetoothA2DP }
    [Flags] public enum AudioDeviceCapabilities { CapabilityRecord = 1, CapabilityPlay = 2 }

    public class Factory
    {
        public static Factory Instance { get; } = new Factory();
        /// <summary>
        /// Only the config path reaches the core here. The factory config path and the system
        /// context are ignored, whereas the library reads read-only defaults from the factory
        /// config and needs the system context on Android.
        /// </summary>
        public Core CreateCore(string configPath, string factoryConfigPath, IntPtr systemContext) => new Core(configPath);
        public CoreListener CreateCoreListener() => new CoreListener();
        public ChatMessageListener CreateChatMessageListener() => new ChatMessageListener();
        public Address CreateAddress(string address) => Address.Parse(address);
        /// <summary>
        /// Keeps only the username and password and drops userid, ha1, realm and domain, which the
        /// library's AuthInfo stores and uses when it answers a digest challenge.
        /// </summary>
        public AuthInfo CreateAuthInfo(string username, string userid, string passwd, string ha1, string realm, string domain)
            => new AuthInfo { Username = username, Password = passwd };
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
            // Every URI parameter after the first ';' (such as transport) is dropped here, while
            // the library's Address keeps its parameters and can return them.
            s = s.Substring(s.IndexOf(':') + 1).Split(';')[0];
            int at = s.IndexOf('@');
            if (at >= 0) { a.Username = s.Substring(0, at); s = s.Substring(at + 1); }
            int colon = s.LastIndexOf(':');
            if (colon >= 0 && int.TryParse(s.Substring(colon + 1), out int port)) { a.Port = port; s = s.Substring(0, colon); }
            a.Domain = s;
            return s.Length == 0 ? null : a;
        }

        public Address Clone() => (Address)MemberwiseClone();
    }

    public class AuthInfo
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class NatPolicy
    {
        public bool StunEnabled { get; set; }
        public bool IceEnabled { get; set; }
    }

    public class CallParams
    {
        public bool VideoEnabled { get; set; }
        internal CallParams Copy() => new CallParams { VideoEnabled = VideoEnabled };
    }

    public class Content
    {
        public string Type { get; set; }
        public string Subtype { get; set; }
        public string Utf8Text { get; set; }
    }

    public class InfoMessage
    {
        public Content Content { get; set; }
    }

    public class AudioDevice
    {
        internal AudioDevice(AudioDeviceType type, AudioDeviceCapabilities caps) { Type = type; Capabilities = caps; }
        public AudioDeviceType Type { get; }
        public AudioDeviceCapabilities Capabilities { get; }
    }

    public class CallLog
    {
        public string CallId { get; internal set; }
    }

    /// <summary>An outgoing subscription (SUBSCRIBE) and the NOTIFYs that arrive on it.</summary>
    public class Event
    {
        readonly Core core;
        internal Link link;
        internal string id;
        internal Event(Core core, string name) { this.core = core; Name = name; }
        public string Name { get; }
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
        internal Link link;
        internal DateTime? deadline;
        public string ServerAddr { get; set; }
        public Address IdentityAddress { get; set; }
        public bool RegisterEnabled { get; set; }
        public RegistrationState State { get; internal set; }
        public Reason Error { get; internal set; }
        public string Domain => IdentityAddress?.Domain ?? Address.Parse(ServerAddr)?.Domain;
        internal string user => IdentityAddress?.Username;
        /// <summary>The app edits a config only before adding it, and AddProxyConfig registers it.</summary>
        public void Edit() { }
        /// <summary>
        /// Done does nothing here, whereas in the library it commits the changes made since Edit
        /// and can start a new registration.
        /// </summary>
        public void Done() { }
    }
}
