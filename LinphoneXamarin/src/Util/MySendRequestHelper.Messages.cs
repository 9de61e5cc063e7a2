using LinphoneXamarin.Entities;

namespace LinphoneXamarin.Util
{
    public partial class MySendRequestHelper
    {
        /// <summary>
        /// The conversation a received message belongs to: the other side's user name or number
        /// and the chat type the message came with.
        /// </summary>
        public class Destination
        {
            public string destination;
            public ChatType chatType;
        }
    }
}
