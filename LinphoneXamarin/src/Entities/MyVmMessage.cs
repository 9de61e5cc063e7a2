using System;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One message in the user's mailbox as the PBX lists it: who left it (number and, when the
    /// directory knows it, name), when, how long it is (seconds) and its status.
    /// </summary>
    public class MyVmMessage
    {
        public string id { get; set; }
        public string from { get; set; }
        public string name { get; set; }
        public DateTime time { get; set; }
        public int duration { get; set; }
        public VmMessageStatus status { get; set; }
    }
}
