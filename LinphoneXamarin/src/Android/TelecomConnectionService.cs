/*
 * Android's telecom framework binds this service through the connection-service intent filter, and
 * the permission attribute requires any binder to hold BIND_TELECOM_CONNECTION_SERVICE. Incoming
 * and outgoing requests both go to the shared TelecomCallManager.Instance, and the Connection that
 * its addConnection returns is handed back to the framework. Both failure callbacks only log, so
 * nothing is undone when the framework cannot create a call.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Telecom;
using Android.Views;
using Android.Widget;
using LinphoneXamarin;
using LinphoneXamarin.Entities;
using System;

namespace LinphoneXamarin.Android
{
    [Service(Name = "com.lanteno.atouch2.TelecomConnectionService", Permission = "android.permission.BIND_TELECOM_CONNECTION_SERVICE",
    Enabled = true, Exported = false)]
    [IntentFilter(new[] { "android.telecom.ConnectionService" })]
    public class TelecomConnectionService : ConnectionService
    {
        public override Connection OnCreateIncomingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            System.Console.WriteLine("FenlerenTelecomCallManager OnCreateIncomingConnection()");
            return TelecomCallManager.Instance.addConnection(request);
        }

        public override void OnCreateIncomingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            System.Console.WriteLine("FenlerenTelecomCallManager OnCreateIncomingConnectionFailed()");
        }

        public override Connection OnCreateOutgoingConnection(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            // Extras may be null; the null-conditional then logs an empty count instead of
            // throwing.
            System.Console.WriteLine($"FenlerenTelecomCallManager OnCreateOutgoingConnection(), extras: {request.Extras?.Size()} ");
            return TelecomCallManager.Instance.addConnection(request);
        }

        public override void OnCreateOutgoingConnectionFailed(PhoneAccountHandle connectionManagerPhoneAccount, ConnectionRequest request)
        {
            System.Console.WriteLine($"FenlerenTelecomCallManager OnCreateOutgoingConnectionFailed()");
        }
    }

}
