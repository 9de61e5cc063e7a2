/*
 * Flags enum of speed-dial kinds in which each value after None is a distinct power of two, so
 * kinds combine with bitwise OR and are tested with HasFlag; for example, Rod | Url is 9.
 */
using System;

namespace LinphoneXamarin.Entities
{
    [Flags]
    public enum SpeedDialType
    {
        /// <summary>
        /// Because None is 0, HasFlag(None) is true for any value; test for None by equality
        /// instead.
        /// </summary>
        None = 0,
        Rod = 1,
        Emergency = 2,
        Speedial = 4,
        Url=8,
        PageQ = 16,
        GroupPickup= 32,
        Acc = 64,
        Acc_EndWrapUP = 128,
        Acc_ExtendWrapUp = 256,
        Acc_GroupLog = 512,
        Acc_GroupQInfo = 1024,
        Acc_LogPrimaryGroup = 2048,
        Acc_Release_Resume = 4096,
        Acc_Release_ResumeWithCode = 8192,
        Acc_WrapUpWithcode = 16384,
        VM = 32768,
        Alarm_Agent = 65536,
        Acc_Greeting = 131072,
        CTI =262144,
        RecordinPauseResume = 524288,        
        Force_Schedule = 1048576
    }
}
