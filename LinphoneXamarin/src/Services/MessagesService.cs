/*
 * Keeps the app's chat lists and conversations in step with the engine's chat rooms. Incoming
 * messages arrive through coreListener, and every sent message carries the shared stateListener,
 * so delivery and read changes come back to onMessageStateChanged. Rooms are found by the peer
 * address's user name, and toMyChat and toMyMessage turn engine objects into the app's models,
 * reading the custom headers. Each change is reported to the two listeners, whichever are set. The
 * constructor uses the core, so LinphoneBase.init must have run before Instance is first read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Util;

namespace LinphoneXamarin.Services
{
    /// <summary>
    /// Chats and messages through the engine's chat rooms, one room per other party (a user name
    /// for IM, a number or visitor name for SMS, WhatsApp and web chat). A message that is not IM
    /// carries its chat type in a custom header; media and location messages say so in another.
    /// </summary>
    public sealed class MessagesService
    {
        /// <summary>
        /// Holds the ChatType name; a missing or unparsable value is read as IM.
        /// </summary>
        private const string CHAT_TYPE_HEADER = "X-Chat-Type";
        /// <summary>
        /// "media": the text is the name of a file the PBX serves; "location": the text holds the
        /// coordinates.
        /// </summary>
        private const string CONTENT_HEADER = "X-Message-Content";

        private static MessagesService instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// The chat list.
        /// </summary>
        public MYImMessagesListener chatListListener;
        /// <summary>
        /// The conversation on screen, if any.
        /// </summary>
        public MYImMessagesListener conversationListener;

        private readonly CoreListener coreListener;
        /// <summary>
        /// A single listener object added to every message sendMessage sends.
        /// </summary>
        private readonly ChatMessageListener stateListener;

        private MessagesService()
        {
            coreListener = Factory.Instance.CreateCoreListener();
            coreListener.OnMessageReceived = onMessageReceived;
            core.AddListener(coreListener);
            stateListener = Factory.Instance.CreateChatMessageListener();
            stateListener.OnMsgStateChanged = onMessageStateChanged;
        }

        public static MessagesService Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new MessagesService();
                    }
                    return instance;
                }
            }
        }

        private Core core
        {
            get { return LinphoneBase.Instance.linphoneCore; }
        }

        /// <summary>
        /// Newest first; rooms without messages are left out, and ChatType.All takes every type.
        /// </summary>
        public ObservableCollection<MyChat> getAllChats(ChatType chatType)
        {
            var chats = new ObservableCollection<MyChat>();
            // Rooms without a last message are filtered out first, so reading its Time cannot meet
            // null.
            var rooms = core.ChatRooms.Where(r => r.LastMessageInHistory != null).OrderByDescending(r => r.LastMessageInHistory.Time);
            foreach (ChatRoom room in rooms)
            {
                MyChat chat = toMyChat(room);
                // The type comes from the room's last message, so a room whose newest message is
                // SMS is listed under SMS.
                if (chatType == ChatType.All || chat.chatType == chatType)
                {
                    chats.Add(chat);
                }
            }
            return chats;
        }

        /// <summary>
        /// Oldest first, as the conversation shows them.
        /// </summary>
        public List<MyMessage> getMessages(string destination)
        {
            ChatRoom room = findRoom(destination);
            // An unknown destination gives an empty list, never null.
            if (room == null)
            {
                return new List<MyMessage>();
            }
            // A count of 0 asks the engine for the whole history.
            return room.GetHistory(0).Select(toMyMessage).ToList();
        }

        public void sendMessage(string destination, ChatType chatType, string text)
        {
            addLog("sendMessage to " + destination + " (" + chatType + ")");
            // GetChatRoom is used rather than findRoom, so a first message to a new destination
            // still gets a room.
            ChatRoom room = core.GetChatRoom(core.InterpretUrl(destination));
            ChatMessage message = room.CreateMessageFromUtf8(text);
            if (chatType != ChatType.IM)
            {
                // IM messages carry no header; receivers read its absence as IM.
                message.AddCustomHeader(CHAT_TYPE_HEADER, chatType.ToString());
            }
            // State changes of this message now reach onMessageStateChanged.
            message.AddListener(stateListener);
            message.Send();
            // The id is known right after Send, so both screens can track the message before its
            // state changes.
            conversationListener?.onMessageIdRecieved(message.MessageId);
            chatListListener?.onMessageIdRecieved(message.MessageId);
        }

        public void markAsRead(string destination)
        {
            ChatRoom room = findRoom(destination);
            // The list is told only when something was actually unread.
            if (room != null && room.UnreadMessagesCount > 0)
            {
                room.MarkAsRead();
                chatListListener?.onMessagesRead();
            }
        }

        public void deleteChat(string chatId)
        {
            addLog("deleteChat " + chatId);
            // Chat ids are the peer user names, as toMyChat sets them.
            ChatRoom room = findRoom(chatId);
            if (room != null)
            {
                core.DeleteChatRoom(room);
                chatListListener?.onMessageDeleted();
            }
        }

        public void deleteMessages(string destination, ICollection<string> messageIds)
        {
            ChatRoom room = findRoom(destination);
            if (room == null)
            {
                return;
            }
            // ToList fixes the matches before deleting, so the history is not changed while it is
            // being read; ids with no match are skipped.
            foreach (ChatMessage message in room.GetHistory(0).Where(m => messageIds.Contains(m.MessageId)).ToList())
            {
                room.DeleteMessage(message);
            }
            // Both listeners are told even when no id matched.
            conversationListener?.onMessageDeleted();
            chatListListener?.onMessageDeleted();
        }

        /// <summary>
        /// Fetches the named file from the PBX into the media folder, unless an earlier tap already
        /// did. False when the PBX has no such file or the content cannot be saved.
        /// </summary>
        public Task<bool> getMediaAsync(string media)
        {
            var done = new TaskCompletionSource<bool>();
            // Only the bare file name is kept, so media is stored flat in the media folder.
            string fileName = System.IO.Path.GetFileName(media);
            if (System.IO.File.Exists(MyFileSystem.Instance.getMessageMediaFilePath(fileName)))
            {
                done.SetResult(true);
                return done.Task;
            }
            // The callback carries the file as base64 text.
            FenlerenInfoService.Instance.getMessageMedia(media, content =>
            {
                try
                {
                    // Missing or malformed content throws here and the task completes with false
                    // instead of failing.
                    MyFileSystem.Instance.saveMessageMedia(fileName, Convert.FromBase64String(content));
                    addLog("media saved: " + MyFileSystem.Instance.getMessageMediaFilePath(fileName));
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    addLog("getMediaAsync " + media + " failed: " + e.Message);
                    done.SetResult(false);
                }
            });
            return done.Task;
        }

        private void onMessageReceived(Core lc, ChatRoom room, ChatMessage message)
        {
            addLog("message received from " + room.PeerAddress.Username);
            // The peer's user name plus the chat type from the header tell the listeners which
            // conversation the message belongs to.
            var destination = new MySendRequestHelper.Destination { destination = room.PeerAddress.Username, chatType = chatTypeOf(message) };
            MyMessage myMessage = toMyMessage(message);
            // The open conversation goes first, so it can mark the message read before the list
            // counts it.
            conversationListener?.onMessageRecieved(myMessage, destination);
            chatListListener?.onMessageRecieved(myMessage, destination);
        }

        private void onMessageStateChanged(ChatMessage message, ChatMessageState state)
        {
            addLog("message " + message.MessageId + " state " + state);
            if (state == ChatMessageState.NotDelivered)
            {
                conversationListener?.onMessageSendErr(InfoErr.NOT_SUPPORTED);
            }
            // The read flag is true only for Displayed; every other state reports false.
            conversationListener?.onMessageChanged(message.MessageId, state == ChatMessageState.Displayed, null);
            chatListListener?.onMessageChanged(message.MessageId, state == ChatMessageState.Displayed, null);
        }

        private ChatRoom findRoom(string destination)
        {
            // The first room whose peer user name matches wins; null if none does.
            return core.ChatRooms.FirstOrDefault(r => r.PeerAddress.Username == destination);
        }

        private MyChat toMyChat(ChatRoom room)
        {
            ChatMessage last = room.LastMessageInHistory;
            string user = room.PeerAddress.Username;
            ChatType chatType = chatTypeOf(last);
            Contact contact = ContactService.Instance.getContactByAlias(user);
            return new MyChat
            {
                chatId = user,
                chatRemoteDestination = user,
                chatName = contact != null ? contact.displayName : (string.IsNullOrEmpty(room.PeerAddress.DisplayName) ? user : room.PeerAddress.DisplayName),
                chatType = chatType,
                lastMessageText = last.Utf8Text,
                lastMessageTime = last.Time,
                unRedMessages = room.UnreadMessagesCount,
                image = contact != null && contact.image != null ? contact.image : MyEnumHelper.Instance.getIconFromChatType(chatType)
            };
        }

        private MyMessage toMyMessage(ChatMessage message)
        {
            // With the header absent, content is null and the message is plain text, neither media
            // nor location.
            string content = message.GetCustomHeader(CONTENT_HEADER);
            bool isMedia = content == "media";
            return new MyMessage
            {
                messageId = message.MessageId,
                messageText = isMedia ? null : message.Utf8Text,
                messageMedia = isMedia ? message.Utf8Text : null,
                isLocation = content == "location",
                isMine = message.IsOutgoing,
                isRedMessage = message.IsOutgoing ? message.State == ChatMessageState.Displayed : message.IsRead,
                formattedTime = formatTime(message.Time)
            };
        }

        private static ChatType chatTypeOf(ChatMessage message)
        {
            ChatType chatType;
            // A null header fails the parse and gives IM.
            return Enum.TryParse(message.GetCustomHeader(CHAT_TYPE_HEADER), out chatType) ? chatType : ChatType.IM;
        }

        /// <summary>
        /// Today's messages show the time only, older ones the date as well.
        /// </summary>
        private static string formatTime(long time)
        {
            TimeHelper th = TimeHelper.Instance;
            DateTime localTime = th.FromUnixTime(time);
            string clock = localTime.ToString(th.timeFormat);
            // A message from an earlier day gets the short date, a space and then the clock time.
            return th.isSameDay(localTime, DateTime.Now) ? clock : localTime.ToShortDateString() + " " + clock;
        }

        private void addLog(string message)
        {
            MyFileSystem.Instance.writeDebug(message, "MessagesService");
        }
    }
}
