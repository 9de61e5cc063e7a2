// Stand-in for the VoIP library's Core: instead of SIP it sends newline-delimited JSON over one loopback
// TCP connection per PBX address to the PBX stand-in (stubs/Pbx) and raises the listeners' callbacks for
// what comes back. Every callback runs inside Iterate() on the caller's thread; reader threads only queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Linphone
{
    /// <summary>One TCP connection to a PBX; its reader thread queues each received line on the core.</summary>
    class Link
    {
        readonly TcpClient tcp = new TcpClient();
        readonly StreamWriter writer;
        public readonly string Host;
        public readonly int Port;

        public Link(Core core, string host, int port)
        {
            Host = host; Port = port;
            if (!tcp.ConnectAsync(host, port).Wait(2000)) throw new IOException("connect timeout");
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
            var reader = new StreamReader(tcp.GetStream());
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var m = JObject.Parse(line);
                        core.post(() => core.onMessage(this, m));
                    }
                }
                catch (Exception) { }
                core.post(() => core.onLinkLost(this));
            }) { IsBackground = true }.Start();
        }

        public void Send(JObject m)
        {
            lock (writer)
                try { writer.WriteLine(m.ToString(Formatting.None)); } catch (Exception) { }
        }
    }

    public class Core
    {
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        readonly List<CoreListener> listeners = new List<CoreListener>();
        readonly List<ProxyConfig> proxies = new List<ProxyConfig>();
        readonly List<AuthInfo> auths = new List<AuthInfo>();
        readonly Dictionary<string, Link> links = new Dictionary<string, Link>();
        readonly List<Call> calls = new List<Call>();
        readonly List<Event> events = new List<Event>();
        readonly List<ChatRoom> rooms = new List<ChatRoom>();
        readonly Dictionary<string, ChatMessage> sending = new Dictionary<string, ChatMessage>();
        readonly List<AudioDevice> devices = new List<AudioDevice>
        {
            new AudioDevice(AudioDeviceType.Earpiece, AudioDeviceCapabilities.CapabilityPlay),
            new AudioDevice(AudioDeviceType.Speaker, AudioDeviceCapabilities.CapabilityPlay),
            new AudioDevice(AudioDeviceType.Microphone, AudioDeviceCapabilities.CapabilityRecord),
        };
        readonly string chatsFile;
        ProxyConfig defaultProxy;
        int seq, iterThread;

        internal Core(string configPath)
        {
            // The audio devices are a fixed list in this stub: earpiece, speaker and microphone,
            // plus a Bluetooth device only when PHONE_BLUETOOTH is 1. The library instead lists
            // the devices the phone actually has.
            if (Environment.GetEnvironmentVariable("PHONE_BLUETOOTH") == "1")
                devices.Add(new AudioDevice(AudioDeviceType.Bluetooth, AudioDeviceCapabilities.CapabilityPlay | AudioDeviceCapabilities.CapabilityRecord));
            DefaultOutputAudioDevice = devices[0];
            chatsFile = Path.Combine(Path.GetDirectoryName(configPath), "chats.json");
            if (File.Exists(chatsFile)) loadChats();
        }

        // ---- plumbing ----
        internal static JObject Msg(string type, string key, string id) => new JObject { ["t"] = type, [key] = id };
        internal string nextId(string prefix) => prefix + Interlocked.Increment(ref seq);
        internal static Dictionary<string, string> headersOf(JToken t) => new Dictionary<string, string>(
            t?.ToObject<Dictionary<string, string>>() ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);

        /// <summary>Runs now when inside Iterate on its thread, else queues for the next Iterate.</summary>
        internal void post(Action a)
        {
            if (iterThread == Environment.CurrentManagedThreadId) a(); else queue.Enqueue(a);
        }

        void raise(Action<CoreListener> a) { foreach (var l in listeners.ToList()) a(l); }

        /// <summary>
        /// Start does nothing in this stub, unlike the library's Core, which starts its network and
        /// audio services. Here a link to a server opens only when an account registers.
        /// </summary>
        public void Start() { }

        public void Iterate()
        {
            iterThread = Environment.CurrentManagedThreadId;
            try
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out Action a); n--) a();
                foreach (var p in proxies.Where(p => p.deadline < DateTime.Now).ToList())
                {
                    p.deadline = null;
                    regState(p, RegistrationState.Failed, "No response from server", Reason.NoResponse);
                }
            }
            finally { iterThread = 0; }
        }

        public void AddListener(CoreListener listener) => listeners.Add(listener);

        Link linkTo(string host, int port)
        {
            string key = host + ":" + port;
            if (links.TryGetValue(key, out Link l)) return l;
            try { return links[key] = new Link(this, host, port); }
            catch (Exception) { return null; }
        }

        internal void onLinkLost(Link l)
        {
            if (!links.Values.Contains(l)) return;
            links.Remove(links.First(kv => kv.Value == l).Key);
            foreach (var p in proxies.Where(p => p.link == l).ToList())
            {
                p.link = null; p.deadline = null;
                if (p.State != RegistrationState.Cleared && p.State != RegistrationState.None)
                    regState(p, RegistrationState.Failed, "Connection to server lost", Reason.IOError);
            }
            foreach (var c in calls.Where(c => c.link == l).ToList()) { c.Reason = Reason.IOError; c.end(CallState.Error); }
            foreach (var e in events.Where(e => e.link == l).ToList()) subState(e, SubscriptionState.Error);
        }

        internal void onMessage(Link l, JObject m)
        {
            Call call = calls.FirstOrDefault(c => c.link == l && c.leg == (string)m["call"]);
            Event ev = events.FirstOrDefault(e => e.link == l && e.id == (string)m["sub"]);
            switch ((string)m["t"])
            {
                case "reg":
                    var state = Enum.Parse<RegistrationState>((string)m["state"]);
                    foreach (var p in proxies.Where(p => p.link == l && p.user == (string)m["user"]).ToList())
                    {
                        p.deadline = null;
                        regState(p, state, state.ToString(), Enum.Parse<Reason>((string)m["reason"] ?? "None"));
                    }
                    break;
                case "call":
                    if (call == null)
                    {
                        if (m["remote"] == null) return;
                        var dir = (string)m["state"] == "IncomingReceived" ? CallDir.Incoming : CallDir.Outgoing;
                        calls.Add(call = new Call(this, dir, Address.Parse((string)m["remote"])) { link = l, leg = (string)m["call"] });
                    }
                    call.onState(m);
                    break;
                case "info":
                    var info = new InfoMessage { Content = new Content { Utf8Text = (string)m["body"] } };
                    if (call != null) raise(x => x.OnInfoReceived?.Invoke(this, call, info));
                    break;
                case "transfer":
                    if (call != null) raise(x => x.OnTransferStateChanged?.Invoke(this, call, Enum.Parse<CallState>((string)m["state"])));
                    break;
                case "sub":
                    if (ev != null) subState(ev, Enum.Parse<SubscriptionState>((string)m["state"]));
                    break;
                case "notify":
                    var body = new Content { Utf8Text = (string)m["body"] };
                    if (ev != null) raise(x => x.OnNotifyReceived?.Invoke(this, ev, ev.Name, body));
                    break;
                case "message":
                    onChatMessage(l, m);
                    break;
                case "msgstate":
                    if (sending.Remove((string)m["id"], out ChatMessage msg)) msg.setState(Enum.Parse<ChatMessageState>((string)m["state"]));
                    break;
                case "read":
                    foreach (var sent in rooms.SelectMany(r => r.history).Where(x => x.IsOutgoing && m["ids"].Any(id => (string)id == x.MessageId)).ToList())
                        sent.setState(ChatMessageState.Displayed);
                    break;
            }
        }

        // ---- accounts ----
        public ProxyConfig CreateProxyConfig() => new ProxyConfig();
        public ProxyConfig DefaultProxyConfig { get => defaultProxy; set => defaultProxy = value; }
        public void AddAuthInfo(AuthInfo info) { auths.RemoveAll(a => a.Username == info.Username); auths.Add(info); }
        public void ClearAllAuthInfo() => auths.Clear();
        public NatPolicy CreateNatPolicy() => new NatPolicy();
        /// <summary>
        /// NatPolicy is only stored and never read by this stub, unlike the library, where the
        /// core's policy decides its STUN, ICE and TURN use.
        /// </summary>
        public NatPolicy NatPolicy { get; set; }

        public void AddProxyConfig(ProxyConfig config)
        {
            if (proxies.Contains(config)) return;
            proxies.Add(config);
            defaultProxy ??= config;
            if (config.RegisterEnabled) register(config);
        }

        public void ClearProxyConfig()
        {
            defaultProxy = null;
            foreach (var p in proxies.ToList())
            {
                proxies.Remove(p);
                if (p.State != RegistrationState.Ok) continue;
                p.link?.Send(Msg("unregister", "user", p.user));
                regState(p, RegistrationState.Cleared, "Unregistered");
            }
        }

        void register(ProxyConfig p)
        {
            var server = Address.Parse(p.ServerAddr);
            regState(p, RegistrationState.Progress, "Registration in progress");
            p.link = server == null ? null : linkTo(server.Domain, server.Port > 0 ? server.Port : 5060);
            if (p.link == null)
            {
                regState(p, RegistrationState.Failed, "Cannot reach server", Reason.IOError);
                return;
            }
            p.deadline = DateTime.Now.AddSeconds(5);
            var m = Msg("register", "user", p.user);
            m["password"] = auths.FirstOrDefault(a => a.Username == p.user)?.Password;
            p.link.Send(m);
        }

        void regState(ProxyConfig p, RegistrationState s, string message, Reason error = Reason.None)
            => post(() => { p.State = s; p.Error = error; raise(x => x.OnRegistrationStateChanged?.Invoke(this, p, s, message)); });

        /// <summary>The account whose server is at the address's host and port, else the default one.</summary>
        ProxyConfig accountFor(Address a)
        {
            return proxies.FirstOrDefault(p => a != null && Address.Parse(p.ServerAddr) is Address s && s.Domain == a.Domain
                && (s.Port > 0 ? s.Port : 5060) == (a.Port > 0 ? a.Port : 5060)) ?? defaultProxy;
        }

        internal ProxyConfig accountOf(string user) => proxies.FirstOrDefault(p => p.user == user && p.link != null) ?? defaultProxy;

        // ---- calls ----
        public int CallsNb => calls.Count;
        public CallParams CreateCallParams(Call call) => call?.CurrentParams.Copy() ?? new CallParams();

        public Address InterpretUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return null;
            url = url.Trim();
            if (url.StartsWith("sip:") || url.Contains('<')) return Address.Parse(url);
            var d = defaultProxy == null ? null : Address.Parse(defaultProxy.ServerAddr);
            return Address.Parse("sip:" + (url.Contains('@') ? url : url + "@" + (d == null ? "localhost" : d.Domain + (d.Port > 0 ? ":" + d.Port : ""))));
        }

        public Call InviteAddressWithParams(Address address, CallParams p)
        {
            if (address == null) return null;
            var account = accountFor(address);
            var call = new Call(this, CallDir.Outgoing, address.Clone()) { link = account?.link, leg = nextId("e") };
            calls.Add(call);
            callState(call, CallState.OutgoingInit, "Starting outgoing call");
            if (call.link == null) { call.Reason = Reason.IOError; call.end(CallState.Error); return call; }
            var m = call.msg("invite");
            m["user"] = account.user;
            m["to"] = address.Username;
            m["video"] = p?.VideoEnabled ?? false;
            call.link.Send(m);
            return call;
        }

        internal void callState(Call c, CallState s, string message, Action then = null) => post(() =>
        {
            c.State = s;
            if (s == CallState.Released) calls.Remove(c);
            raise(x => x.OnCallStateChanged?.Invoke(this, c, s, message));
            then?.Invoke();
        });

        // ---- subscriptions ----
        public Event Subscribe(Address resource, string ev, int expires, Content body)
        {
            var account = accountFor(resource);
            var e = new Event(this, ev) { link = account?.link, id = nextId("s") };
            events.Add(e);
            subState(e, SubscriptionState.OutgoingProgress);
            if (e.link == null) { subState(e, SubscriptionState.Error); return e; }
            var m = Msg("subscribe", "sub", e.id);
            m["user"] = account.user; m["event"] = ev;
            e.link.Send(m);
            return e;
        }

        internal void subState(Event e, SubscriptionState s) => post(() =>
        {
            e.State = s;
            if (s == SubscriptionState.Terminated || s == SubscriptionState.Error) events.Remove(e);
            raise(x => x.OnSubscriptionStateChanged?.Invoke(this, e, s));
        });

        // ---- chat ----
        public IEnumerable<ChatRoom> ChatRooms => rooms.ToList();
        public void DeleteChatRoom(ChatRoom room) { rooms.Remove(room); saveChats(); }

        public ChatRoom GetChatRoom(Address peer) => room(peer, defaultProxy?.IdentityAddress);

        ChatRoom room(Address peer, Address local)
        {
            var r = rooms.FirstOrDefault(x => x.PeerAddress.Username == peer.Username && x.LocalAddress?.Username == local?.Username);
            if (r == null) rooms.Add(r = new ChatRoom(this, peer.Clone(), local?.Clone()));
            return r;
        }

        internal void send(ChatMessage msg)
        {
            var account = accountOf(msg.ChatRoom.LocalAddress?.Username);
            if (account?.link == null) { msg.setState(ChatMessageState.NotDelivered); return; }
            sending[msg.MessageId] = msg;
            var m = Msg("message", "id", msg.MessageId);
            m["user"] = account.user; m["to"] = msg.ChatRoom.PeerAddress.Username; m["text"] = msg.Utf8Text;
            m["headers"] = JObject.FromObject(msg.headers);
            account.link.Send(m);
        }

        void onChatMessage(Link l, JObject m)
        {
            var local = accountOf((string)m["user"])?.IdentityAddress;
            var peer = new Address { Username = (string)m["from"], DisplayName = (string)m["fromName"], Domain = l.Host, Port = l.Port };
            var r = room(peer, local);
            var msg = new ChatMessage(r, (string)m["text"], false)
            {
                MessageId = (string)m["id"], Time = (long)m["time"],
                headers = headersOf(m["headers"]),
                State = ChatMessageState.Delivered,
            };
            r.history.Add(msg);
            saveChats();
            raise(x => x.OnMessageReceived?.Invoke(this, r, msg));
        }

        /// <summary>Tells the peer's engine through the PBX that these of its messages were read.</summary>
        internal void sendRead(ChatRoom r, List<string> ids)
        {
            var account = accountOf(r.LocalAddress?.Username);
            if (ids.Count == 0 || account?.link == null) return;
            var m = Msg("read", "user", account.user);
            m["to"] = r.PeerAddress.Username; m["ids"] = new JArray(ids);
            account.link.Send(m);
        }

        /// <summary>The rooms and their messages, in one file in the app's data folder as a real engine keeps them.</summary>
        internal void saveChats() => File.WriteAllText(chatsFile, JsonConvert.SerializeObject(rooms.Select(r => new
        {
            peer = r.PeerAddress, local = r.LocalAddress,
            messages = r.history.Select(m => new { id = m.MessageId, text = m.Utf8Text, outgoing = m.IsOutgoing, read = m.IsRead, time = m.Time, state = m.State, m.headers }),
        })));

        void loadChats()
        {
            foreach (var r in JArray.Parse(File.ReadAllText(chatsFile)))
            {
                var room = new ChatRoom(this, r["peer"].ToObject<Address>(), r["local"].ToObject<Address>());
                rooms.Add(room);
                foreach (var m in r["messages"])
                    room.history.Add(new ChatMessage(room, (string)m["text"], (bool)m["outgoing"])
                    {
                        MessageId = (string)m["id"], IsRead = (bool)m["read"], Time = (long)m["time"],
                        State = m["state"].ToObject<ChatMessageState>(), headers = headersOf(m["headers"]),
                    });
            }
        }

        // ---- audio ----
        public IEnumerable<AudioDevice> AudioDevices => devices.ToList();
        public AudioDevice DefaultOutputAudioDevice { get; set; }
        /// <summary>
        /// In this stub the output device can only be set, and the value is not kept. Setting it
        /// just raises OnAudioDeviceChanged, at once inside Iterate and otherwise at the next one.
        /// The library's property can be read back, and setting it moves the audio to that device.
        /// </summary>
        public AudioDevice OutputAudioDevice
        {
            set => post(() => raise(x => x.OnAudioDeviceChanged?.Invoke(this, value)));
        }
        /// <summary>
        /// MicGainDb is only stored in this stub, while the library's property changes the
        /// microphone gain in decibels.
        /// </summary>
        public float MicGainDb { get; set; }
    }
}
