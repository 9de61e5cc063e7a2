using System.Collections.Generic;
using Xamarin.Forms;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// A row of the recent calls: one peer's calls in a row on one day, newest first. The PBX
    /// keeps id the same while the row gains calls.
    /// </summary>
    public class MyCallLog
    {
        public string id { get; set; }
        public string contactUserName { get; set; }
        public string displayName { get; set; }
        public string alias { get; set; }
        public bool isRecorded { get; set; }
        public List<MyCallInfo> callsInfo { get; set; } = new List<MyCallInfo>();
        public Contact contact { get; set; }

        public ImageSource image
        {
            get { return contact?.image; }
        }

        public bool hasImage
        {
            get { return image != null; }
        }

        /// <summary>
        /// A copy sharing the calls list, so a filter can give the copy other calls.
        /// </summary>
        public MyCallLog copy()
        {
            return (MyCallLog)MemberwiseClone();
        }
    }
}
