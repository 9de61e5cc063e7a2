// Stand-in for the company PBX (core): directory, registrations, chat relay, the tr87 INFO session and
// its subscriptions, typed stdin commands and the provisioning QR images. Calls are in Switch.cs; the
// app's feature areas plug in through the partial Register<Area>() methods (stubs/Pbx/Areas/<Area>.cs).
// Wire: one JSON object per line; every line from the engine has "t" (type) and mostly "user".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZXing;
using ZXing.QrCode;

namespace Pbx
{
    /// <summary>The directory file: users[] (userName, password, displayName, number, aliases, presence, ...) and numbers[].</summary>
    public class Directory
    {
        public Directory(string path)
        {
            Root = JObject.Parse(File.ReadAllText(path));
            Users = (Root["users"] as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
        }
        public JObject Root { get; }
        public List<JObject> Users { get; }
        public JObject FindUser(string userName) => Users.FirstOrDefault(u => (string)u["userName"] == userName);
        /// <summary>The user with this user name, else the one with this number or alias.</summary>
        public JObject FindByNumber(string alias) => FindUser(alias) ?? Users.FirstOrDefault(u => (string)u["number"] == alias
            || (u["aliases"] as JArray)?.Any(a => (string)a == alias) == true);
        internal JObject FindNumber(string number) => (Root["numbers"] as JArray)?.OfType<JObject>().FirstOrDefault(n => (string)n["number"] == number);
        internal string NameOf(string party) => (string)FindByNumber(party)?["displayName"] ?? (string)FindNumber(party)?["name"];
    }

    /// <summary>One engine connection.</summary>
    class Conn
    {
        readonly StreamWriter writer;
        public readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public Conn(TcpClient tcp) { writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" }; }
        public void Send(JObject m) { try { writer.WriteLine(m.ToString(Formatting.None)); } catch (Exception) { } }
    }

    /// <summary>A user over one engine connection; kept while the connection lives, registered or not.</summary>
    public class Session
    {
        internal Conn Conn;
        internal bool Registered;
        internal int Order;
        internal readonly List<string> Subs = new List<string>();
        public JObject User { get; internal set; }
        public string UserName => (string)User["userName"];
    }

    public class CallRecord
    {
        public string Id, From, To;
        public long Start;
        public bool Answered;
    }

    public partial class PbxServer
    {
        readonly int port;
        readonly object gate = new object();
        readonly List<Conn> conns = new List<Conn>();
        readonly Dictionary<string, Func<Session, JObject, JObject>> infoHandlers = new Dictionary<string, Func<Session, JObject, JObject>>();
        readonly SortedDictionary<string, (string usage, Action<string[]> run)> commands = new SortedDictionary<string, (string, Action<string[]>)>();
        readonly Dictionary<string, List<JObject>> stored = new Dictionary<string, List<JObject>>();
        readonly HashSet<string> refused = new HashSet<string>();
        int order;

        public Directory Dir { get; }
        /// <summary>An area's answer (a ChatMessageState name) to a message it takes instead of the relay; null relays it.</summary>
        public Func<Session, JObject, string> MessageHook;
        public event Action<CallRecord> CallEnded;

        partial void RegisterLogin();
        partial void RegisterContacts();
        partial void RegisterCallLogs();
        partial void RegisterCalls();
        partial void RegisterMessages();
        partial void RegisterSpeedDials();
        partial void RegisterVoiceMail();

        public PbxServer(int port, string directoryPath)
        {
            this.port = port;
            Dir = new Directory(directoryPath);
            registerCommands();
            RegisterLogin(); RegisterContacts(); RegisterCallLogs(); RegisterCalls(); RegisterMessages(); RegisterSpeedDials(); RegisterVoiceMail();
            writeQrCodes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(directoryPath)), "qr"));
        }

        public void OnInfo(string request, Func<Session, JObject, JObject> handler) => infoHandlers[request] = handler;
        public void OnCommand(string verb, string usage, Action<string[]> handler) => commands[verb] = (usage, handler);
        public void Log(string line) => Console.WriteLine(line);

        /// <summary>The user's registered sessions, the latest registration first.</summary>
        public IEnumerable<Session> SessionsOf(string user)
        {
            lock (gate) return conns.SelectMany(c => c.Sessions.Values).Where(s => s.Registered && s.UserName == user).OrderByDescending(s => s.Order).ToList();
        }

        /// <summary>Sends a NOTIFY with this JSON body on each of the user's tr87 subscriptions.</summary>
        public void Notify(string userName, JObject body)
        {
            lock (gate)
            {
                int n = 0;
                foreach (var s in conns.SelectMany(c => c.Sessions.Values).Where(s => s.UserName == userName))
                    foreach (string sub in s.Subs)
                    {
                        n++;
                        s.Conn.Send(new JObject { ["t"] = "notify", ["sub"] = sub, ["body"] = body.ToString(Formatting.None) });
                    }
                Log($"NOTIFY {body["type"]} to {userName} ({n} subscriptions)");
            }
        }

        public void Run()
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var tcp = listener.AcceptTcpClient();
                    new Thread(() => serve(tcp)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            Log("PBX listening on 127.0.0.1:" + port);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                lock (gate)
                {
                    if (!commands.TryGetValue(words[0], out var c)) { Log("error: unknown command " + words[0] + " (help lists them)"); continue; }
                    try { c.run(words.Skip(1).ToArray()); Log("ok"); }
                    catch (IndexOutOfRangeException) { Log("error: usage: " + c.usage); }
                    catch (Exception e) { Log("error: " + e.Message); }
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        void serve(TcpClient tcp)
        {
            var conn = new Conn(tcp);
            lock (gate) conns.Add(conn);
            try
            {
                var reader = new StreamReader(tcp.GetStream());
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (gate)
                        try { handle(conn, JObject.Parse(line)); }
                        catch (Exception e) { Log("FAULT " + e.Message); }
            }
            catch (IOException) { }
            lock (gate)
            {
                conns.Remove(conn);
                foreach (var s in conn.Sessions.Values) { s.Registered = false; Log("DISCONNECT " + s.UserName); }
                foreach (var call in calls.Where(c => c.A.S?.Conn == conn || c.B?.S?.Conn == conn).ToList())
                    end(call, call.A.S?.Conn == conn ? call.A : call.B, "IOError");
            }
        }

        void handle(Conn conn, JObject m)
        {
            string user = (string)m["user"];
            Session s = user != null && conn.Sessions.TryGetValue(user, out Session x) ? x : null;
            switch ((string)m["t"])
            {
                case "register": register(conn, user, (string)m["password"]); break;
                case "unregister":
                    if (s != null) { s.Registered = false; endSubs(s); }
                    Log("UNREGISTER " + user);
                    conn.Send(reg(user, "Cleared", null));
                    break;
                case "subscribe":
                    string sub = (string)m["sub"];
                    bool ok = s?.Registered == true && (string)m["event"] == "tr87";
                    if (ok) s.Subs.Add(sub);
                    Log($"SUBSCRIBE {m["event"]} from {user} {(ok ? "ok" : "refused")}");
                    conn.Send(new JObject { ["t"] = "sub", ["sub"] = sub, ["state"] = ok ? "Active" : "Error" });
                    break;
                case "unsubscribe":
                    foreach (var session in conn.Sessions.Values) session.Subs.Remove((string)m["sub"]);
                    break;
                case "message":
                    string state = s?.Registered != true ? "NotDelivered"
                        : MessageHook?.Invoke(s, m) ?? relay(user, (string)m["to"], (string)m["text"], m["headers"], (string)m["id"]);
                    conn.Send(new JObject { ["t"] = "msgstate", ["id"] = m["id"], ["state"] = state });
                    break;
                case "read":
                    string to = (string)m["to"];
                    if (s?.Registered == true && Dir.FindUser(to) != null)
                        Log($"READ from {user} to {to} {forward(to, new JObject { ["t"] = "read", ["user"] = to, ["from"] = user, ["ids"] = m["ids"] })}");
                    break;
                case "invite": invite(conn, s, m); break;
                default:
                    var leg = legOf(conn, (string)m["call"]);
                    if (leg != null) callRequest(leg, m);
                    break;
            }
        }

        static JObject reg(string user, string state, string reason)
            => new JObject { ["t"] = "reg", ["user"] = user, ["state"] = state, ["reason"] = reason };

        void register(Conn conn, string name, string password)
        {
            var u = Dir.FindUser(name);
            string fail = u == null ? "NotFound" : refused.Contains(name) ? "TemporarilyUnavailable"
                : password == null ? "Unauthorized" : password != (string)u["password"] ? "Forbidden" : null;
            if (fail != null)
            {
                Log($"REGISTER {name} failed ({fail})");
                conn.Send(reg(name, "Failed", fail));
                return;
            }
            if (!conn.Sessions.TryGetValue(name, out Session s)) conn.Sessions[name] = s = new Session { Conn = conn, User = u };
            s.Registered = true;
            s.Order = ++order;
            Log($"REGISTER {name} ok");
            conn.Send(reg(name, "Ok", null));
            if (stored.Remove(name, out var list))
                foreach (var msg in list) { conn.Send(msg); Log($"{((string)msg["t"]).ToUpper()} from {msg["from"]} to {name} delivered (stored)"); }
        }

        void endSubs(Session s)
        {
            foreach (string sub in s.Subs) s.Conn.Send(new JObject { ["t"] = "sub", ["sub"] = sub, ["state"] = "Terminated" });
            s.Subs.Clear();
        }

        /// <summary>Relays a chat message to the user's sessions, or stores it until the user registers.</summary>
        string relay(string from, string to, string text, JToken headers, string id = null)
        {
            string name = (string)Dir.FindByNumber(to)?["userName"];
            if (name == null) { Log($"MESSAGE from {from} to {to} not delivered (no such user)"); return "NotDelivered"; }
            var msg = new JObject { ["t"] = "message", ["user"] = name, ["id"] = id ?? Guid.NewGuid().ToString("N"), ["from"] = from,
                ["fromName"] = Dir.NameOf(from), ["text"] = text, ["headers"] = headers, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            Log($"MESSAGE from {from} to {name} {forward(name, msg)}: {text}");
            return "Delivered";
        }

        /// <summary>Sends to the user's sessions, or stores until the user registers; says which it did.</summary>
        string forward(string name, JObject msg)
        {
            var sessions = SessionsOf(name).ToList();
            foreach (var s in sessions) s.Conn.Send(msg);
            if (sessions.Count > 0) return "delivered";
            if (!stored.ContainsKey(name)) stored[name] = new List<JObject>();
            stored[name].Add(msg);
            return "stored";
        }

        /// <summary>Answers an INFO request in the tr87 session with the area handler's fields.</summary>
        void tr87Info(Leg leg, JObject m)
        {
            var req = JObject.Parse((string)m["body"] ?? "{}");
            string name = (string)req["request"] ?? "";
            Log($"INFO {name} from {leg.Party}");
            var resp = new JObject { ["response"] = name, ["id"] = req["id"], ["err"] = null };
            if (!infoHandlers.TryGetValue(name, out var handler)) resp["err"] = "NOT_SUPPORTED";
            else
                try { resp.Merge(handler(leg.S, req)); }
                catch (Exception e) { Log($"FAULT {name}: {e.Message}"); resp["err"] = "NO_DATA"; }
            leg.S.Conn.Send(new JObject { ["t"] = "info", ["call"] = leg.Id, ["body"] = resp.ToString(Formatting.None) });
        }

        void registerCommands()
        {
            OnCommand("help", "help", a => { foreach (var c in commands.Values) Log("  " + c.usage); });
            OnCommand("quit", "quit", a => { Log("ok"); Environment.Exit(0); });
            OnCommand("message", "message <from> <to> <text>", a =>
            {
                if (relay(a[0], a[1], string.Join(" ", a.Skip(2)), null) != "Delivered") throw new Exception("no such user " + a[1]);
            });
            OnCommand("drop", "drop <user>   (drops its registration: the app sees Failed)", a =>
            {
                var sessions = SessionsOf(a[0]).ToList();
                if (sessions.Count == 0) throw new Exception(a[0] + " is not registered");
                foreach (var s in sessions)
                {
                    s.Registered = false;
                    endSubs(s);
                    s.Conn.Send(reg(a[0], "Failed", "IOError"));
                }
                Log("DROP " + a[0]);
            });
            OnCommand("refuse", "refuse <user>   (refuses its registrations until allow)", a => refused.Add(a[0]));
            OnCommand("allow", "allow <user>", a => refused.Remove(a[0]));
            registerCallCommands();
        }

        /// <summary>Writes each user's provisioning QR (LoginInfo JSON) as a binary PGM, 4 pixels per module.</summary>
        void writeQrCodes(string folder)
        {
            System.IO.Directory.CreateDirectory(folder);
            foreach (var u in Dir.Users)
            {
                string text = tr87LoginOf(u).ToString(Formatting.None);
                var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 0, 0);
                const int k = 4;
                int w = matrix.Width * k, h = matrix.Height * k;
                var pgm = new MemoryStream();
                pgm.Write(Encoding.ASCII.GetBytes($"P5\n{w} {h}\n255\n"));
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        pgm.WriteByte(matrix[x / k, y / k] ? (byte)0 : (byte)255);
                File.WriteAllBytes(Path.Combine(folder, u["userName"] + ".pgm"), pgm.ToArray());
            }
            Log("QR codes in " + folder);
        }

        /// <summary>The TR87 login details of the provisioning QR: the user's account at this PBX.</summary>
        JObject tr87LoginOf(JObject user) => new JObject
        {
            ["userName"] = user["userName"], ["password"] = user["password"],
            ["sipAdresses"] = new JArray(new JObject { ["ip"] = "127.0.0.1", ["port"] = port }),
            ["favoriteSipAdressIndex"] = 0,
        };
    }
}
