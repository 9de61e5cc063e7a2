namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One message of a conversation as the Messages page shows it in a MessageViewCell. A media
    /// message has no text and names its file in messageMedia; a location message keeps its
    /// coordinates in messageText ("lat:32.08,lng:34.78").
    /// </summary>
    public class MyMessage
    {
        public string messageId { get; set; }
        public string messageText { get; set; }
        public string messageMedia { get; set; }
        public bool isLocation { get; set; }
        public bool isMine { get; set; }
        /// <summary>
        /// Named as MessageViewCell names it. For a received message: the user has seen it; for a
        /// sent one: the other side has.
        /// </summary>
        public bool isRedMessage { get; set; }
        public string formattedTime { get; set; }
    }
}
