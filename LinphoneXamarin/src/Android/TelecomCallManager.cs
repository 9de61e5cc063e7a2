/*
 * A singleton, created on first use, registers one core listener and hands Android's telecom
 * service a CallConnection per call. addConnection pairs the request with the ringing MyCall, or
 * places a new call through CallService, then marks the connection ringing or dialing and keeps it
 * in connections. Engine state changes, matched by call id, move a kept connection to active, on
 * hold or disconnected. The connection's cause field carries who ended the call from OnReject or
 * OnDisconnect through to the final end.
 */
using System.Collections.Generic;
using Android.Telecom;
using Linphone;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;

namespace LinphoneXamarin.Android
{
    /// <summary>
    /// Gives Android's telecom service a Connection per call. An incoming request stands for the
    /// call ringing now; an outgoing one places the call to the request's number. What the system
    /// asks of the connection (answer, reject, hang up) goes through CallService, and the
    /// connection is disconnected when its call ends.
    /// </summary>
    public sealed class TelecomCallManager
    {
        /// <summary>
        /// Created under padlock on the first Instance read, so the core listener is added only
        /// once.
        /// </summary>
        private static TelecomCallManager instance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Only connections kept here receive state changes; each is removed when its call ends or
        /// fails.
        /// </summary>
        private readonly List<CallConnection> connections = new List<CallConnection>();

        private TelecomCallManager()
        {
            // The listener exists from the first Instance access on, so state changes before that
            // reach no connection.
            CoreListener listener = Factory.Instance.CreateCoreListener();
            listener.OnCallStateChanged = onCallStateChanged;
            LinphoneBase.Instance.linphoneCore.AddListener(listener);
        }

        public static TelecomCallManager Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new TelecomCallManager();
                    }
                    return instance;
                }
            }
        }

        public Connection addConnection(ConnectionRequest request)
        {
            CallService callService = CallService.Instance;
            // A ringing call takes precedence: the request becomes that call's connection,
            // whatever number the request carries.
            MyCall myCall = callService.myCalls.Find(c => c.state == CallState.IncomingReceived);
            if (myCall == null)
            {
                // The count before the call shows whether callAsync added an entry, which is then
                // taken as myCalls[0] (the call in focus). E.g. 1 call before and 2 after gives
                // myCalls[0]; still 1 gives null.
                int calls = callService.myCalls.Count;
                callService.callAsync(request.Address?.SchemeSpecificPart, "", false, "", true);
                myCall = callService.myCalls.Count > calls ? callService.myCalls[0] : null;
            }
            CallConnection connection = new CallConnection(myCall);
            // With no call, the connection is still returned, but already disconnected with Error
            // and never kept.
            if (myCall == null)
            {
                connection.end(DisconnectCause.Error);
                return connection;
            }
            connections.Add(connection);
            if (myCall.state == CallState.IncomingReceived)
                connection.SetRinging();
            else
                connection.SetDialing();
            return connection;
        }

        private void onCallStateChanged(Core core, Call call, CallState state, string message)
        {
            CallConnection connection = connections.Find(c => c.myCall.callid == call.CallLog.CallId);
            if (connection == null)
                return;
            // Other states leave the connection as it is.
            if (state == CallState.StreamsRunning)
                connection.SetActive();
            else if (state == CallState.Paused)
                connection.SetOnHold();
            else if (state == CallState.End || state == CallState.Error)
            {
                // Removed before ending, so a later End or Error event for the same call finds
                // nothing to end again.
                connections.Remove(connection);
                connection.end(connection.cause);
            }
        }

        private class CallConnection : Connection
        {
            internal readonly MyCall myCall;
            /// <summary>
            /// Stays Remote unless OnReject or OnDisconnect ran first, so an end with no local
            /// request counts as the other side's.
            /// </summary>
            internal int cause = DisconnectCause.Remote;

            public CallConnection(MyCall myCall)
            {
                this.myCall = myCall;
            }

            public override void OnAnswer()
            {
                // The connection turns active only on the StreamsRunning event, not here.
                CallService.Instance.answerCall(false);
            }

            public override void OnReject()
            {
                cause = DisconnectCause.Rejected;
                // Only the call is ended here; the connection is disconnected with Rejected when
                // the End or Error event arrives.
                CallService.Instance.terminateCallByCallID(myCall.callid);
            }

            public override void OnDisconnect()
            {
                cause = DisconnectCause.Local;
                CallService.Instance.terminateCallByCallID(myCall.callid);
            }

            internal void end(int cause)
            {
                SetDisconnected(new DisconnectCause(cause));
                Destroy();
            }
        }
    }
}
