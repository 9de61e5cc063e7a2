using Xamarin.Forms;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One conversation of the chat list: the engine's chat room with one remote party. chatId is
    /// the remote party's user name or number, the key MessagesService.deleteChat takes.
    /// </summary>
    public class MyChat
    {
        public string chatId { get; set; }
        public string chatName { get; set; }
        public string chatRemoteDestination { get; set; }
        /// <summary>
        /// The type of the room's last message, so a number texted by SMS and by WhatsApp is
        /// listed under the type used last.
        /// </summary>
        public ChatType chatType { get; set; }
        public string lastMessageText { get; set; }
        /// <summary>
        /// Unix time in seconds.
        /// </summary>
        public long lastMessageTime { get; set; }
        public string formattedTime { get; set; }
        public int unRedMessages { get; set; }
        public bool isUnRedMessagesVisible { get; set; }
        public ImageSource image { get; set; }
    }
}
