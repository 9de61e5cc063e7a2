using System;

namespace LinphoneXamarin.Util
{
    /// <summary>
    /// Turns the PBX's unix times (seconds) into local times for the lists.
    /// </summary>
    public sealed class TimeHelper
    {
        private static TimeHelper instance = null;
        private static readonly object padlock = new object();

        public readonly string timeFormat = "HH:mm";

        private TimeHelper()
        {
        }

        public static TimeHelper Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TimeHelper();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The local time of a unix time in seconds.
        /// </summary>
        public DateTime FromUnixTime(long unixTime)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime;
        }

        public bool isSameDay(DateTime first, DateTime second)
        {
            return first.Date == second.Date;
        }
    }
}
