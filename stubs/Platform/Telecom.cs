// Stand-in for Android's telecom connection (android.telecom.Connection, DisconnectCause) and the parts of
// ConnectionRequest and Uri the app's telecom manager reads. The system's side of a connection is its state,
// printed as "[telecom] <state>" when it changes; stubs/Host's "telecom" command plays the system's requests.
using StandIn;

namespace Android.Telecom
{
    public enum ConnectionState { Initializing, Ringing, Dialing, Active, Holding, Disconnected }

    public partial class ConnectionRequest
    {
        public Android.Net.Uri Address { get; set; }
    }

    public partial class Connection
    {
        public ConnectionState State { get; private set; } = ConnectionState.Initializing;
        public DisconnectCause DisconnectCause { get; private set; }

        public virtual void OnAnswer() { }
        public virtual void OnReject() { }
        public virtual void OnDisconnect() { }

        public void SetRinging() => setState(ConnectionState.Ringing);
        public void SetDialing() => setState(ConnectionState.Dialing);
        public void SetActive() => setState(ConnectionState.Active);
        public void SetOnHold() => setState(ConnectionState.Holding);

        public void SetDisconnected(DisconnectCause cause)
        {
            DisconnectCause = cause;
            setState(ConnectionState.Disconnected);
        }

        public void Destroy() { }

        void setState(ConnectionState state)
        {
            State = state;
            Phone.Print("[telecom] " + state + (DisconnectCause != null ? " (" + DisconnectCause.Code + ")" : ""));
        }
    }

    public class DisconnectCause : Java.Lang.Object
    {
        public const int Error = 1, Local = 2, Remote = 3, Rejected = 6;

        public DisconnectCause(int code) { Code = code; }

        public int Code { get; }
    }
}

namespace Android.Net
{
    public partial class Uri
    {
        public string SchemeSpecificPart => text.Substring(text.IndexOf(':') + 1);
    }
}
