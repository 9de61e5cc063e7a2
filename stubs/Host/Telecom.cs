// Stand-in for Android's telecom service, the system side of the app's ConnectionService: "telecom in" asks
// TelecomConnectionService for the connection of the call ringing in, "telecom out <number>" for a call the
// system places; "telecom answer | reject | hangup" are the system's requests (lock screen, car kit) on that
// connection. The connection prints its states as "[telecom] <state>".
using System;
using Android.Telecom;
using LinphoneXamarin.Android;

namespace Host
{
    static class Telecom
    {
        static Connection connection;

        public static void Run(string verb, string number)
        {
            var service = new TelecomConnectionService();
            switch (verb)
            {
                case "in": connection = service.OnCreateIncomingConnection(new PhoneAccountHandle(), new ConnectionRequest()); break;
                case "out":
                    var request = new ConnectionRequest { Address = Android.Net.Uri.Parse("tel:" + number) };
                    connection = service.OnCreateOutgoingConnection(new PhoneAccountHandle(), request);
                    break;
                case "answer": connection.OnAnswer(); break;
                case "reject": connection.OnReject(); break;
                case "hangup": connection.OnDisconnect(); break;
                default: throw new ArgumentException("telecom in | out <number> | answer | reject | hangup");
            }
        }
    }
}
