using LinphoneXamarin.Util;

namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// One call of a call-log entry: its direction and when it started (unix seconds).
    /// </summary>
    public class MyCallInfo
    {
        public CallDirection callDirection { get; set; }
        public long time { get; set; }

        public string formattedTime
        {
            get { return TimeHelper.Instance.FromUnixTime(time).ToString(TimeHelper.Instance.timeFormat); }
        }
    }
}
