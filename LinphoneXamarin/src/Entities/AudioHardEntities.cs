/*
 * Declares shared enums for audio mode and call direction, plus callback interfaces for call
 * events, screen and in-call service toggles, and teardown requests.
 */
using Linphone;

namespace LinphoneXamarin.Entities
{
    public enum AudioMode { VOIP, RINGTONE, DEFAULT }
}

namespace LinphoneXamarin.Entities
{
    public interface ICallEventListener
    {
        void onTransferEvent(myTransfer myTransfer);
        void onDelivered(string callId, string calledDeviceIdentifier, string alertedDeviceIdentifier, string originalCalledIdentifier, bool isRestricted);
        void onEstablished(string callId, string calledDeviceIdentifier, string alertedDeviceIdentifier, bool isRestricted);
        void onHeld(string callId);
        void onRetrieve(string callId);
    }

    public interface callUtilHandler
    {
        void screenStatusHandler(bool shouldScrrenOn);
        void inACallServiceHandler(bool shouldRun);
    }

    public interface lifeCycleHandler
    {
        void doDestroy(string reason);
    }

    /// <summary>
    /// Implicit values run from Missed at 0 to OutGoing at 3, so Missed is the default value.
    /// </summary>
    public enum CallDirection { Missed, Incoming, OutGoingMissed, OutGoing }
}
