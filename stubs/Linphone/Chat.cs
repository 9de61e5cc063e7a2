// Stand-in for the VoIP library's basic chat rooms and messages: history kept per core (saved in the app's
// data folder), messages carried to the PBX stand-in (SIP MESSAGE), delivery and read state (Displayed, from
// the peer's read notices) raised through the listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linphone
{
    public class ChatRoom
    {
        internal readonly Core core;
        internal readonly List<ChatMessage> history = new List<ChatMessage>();

        internal ChatRoom(Core core, Address peer, Address local) { this.core = core; PeerAddress = peer; LocalAddress = local; }

        public Address PeerAddress { get; }
        public Address LocalAddress { get; }
        public int UnreadMessagesCount => history.Count(m => !m.IsRead);
        public ChatMessage LastMessageInHistory => history.LastOrDefault();

        public ChatMessage CreateMessageFromUtf8(string message)
            => new ChatMessage(this, message, true) { IsRead = true };

        /// <summary>The last <paramref name="nbMessage"/> messages, oldest first; 0 = all.</summary>
        public IEnumerable<ChatMessage> GetHistory(int nbMessage)
            => history.Skip(nbMessage <= 0 ? 0 : Math.Max(0, history.Count - nbMessage)).ToList();

        public void MarkAsRead()
        {
            var unread = history.Where(m => !m.IsRead).Select(m => m.MessageId).ToList();
            foreach (var m in history) m.IsRead = true;
            core.saveChats();
            core.sendRead(this, unread);
        }

        public void DeleteMessage(ChatMessage message) { history.Remove(message); core.saveChats(); }
    }

    public class ChatMessage
    {
        readonly List<ChatMessageListener> listeners = new List<ChatMessageListener>();
        internal Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal ChatMessage(ChatRoom room, string text, bool outgoing)
        {
            ChatRoom = room; Utf8Text = text; IsOutgoing = outgoing;
            MessageId = Guid.NewGuid().ToString("N");
            Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public string Utf8Text { get; }
        public string MessageId { get; internal set; }
        public bool IsOutgoing { get; }
        public bool IsRead { get; internal set; }
        public long Time { get; internal set; }
        public ChatMessageState State { get; internal set; }
        public ChatRoom ChatRoom { get; }

        public void AddListener(ChatMessageListener listener) => listeners.Add(listener);
        public void AddCustomHeader(string name, string value) => headers[name] = value;
        public string GetCustomHeader(string name) => headers.TryGetValue(name, out string v) ? v : null;

        public void Send()
        {
            if (!ChatRoom.history.Contains(this)) ChatRoom.history.Add(this);
            setState(ChatMessageState.InProgress);
            ChatRoom.core.send(this);
        }

        internal void setState(ChatMessageState s) => ChatRoom.core.post(() =>
        {
            State = s;
            ChatRoom.core.saveChats();
            foreach (var l in listeners.ToList()) l.OnMsgStateChanged?.Invoke(this, s);
        });
    }
}
