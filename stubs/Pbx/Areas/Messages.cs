// Stand-in for the PBX's messaging gateways (messages area): SMS, WhatsApp and web chat leave the PBX for
// the outside world (here: a log line) when the directory allows them for the user ("smsAllowed",
// "whatsappAllowed"; true when missing), and media files (top-level "media": name -> base64 content) are
// served by the "media" INFO request. Messages carry their chat type in the "X-Chat-Type" header and
// say "media" or "location" in "X-Message-Content", as the app's MessagesService reads them.
// Typed commands bring messages from outside to a user: sms, whatsapp, web, media, location.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        partial void RegisterMessages()
        {
            MessageHook = (s, m) =>
            {
                string type = (string)m["headers"]?["X-Chat-Type"];
                if (type == null || type == "IM") return null;
                string refusal = gatewayRefusal(s.User, type);
                Log($"{type} from {s.UserName} to {m["to"]} {refusal ?? "sent"}: {m["text"]}");
                return refusal == null ? "Delivered" : "NotDelivered";
            };
            OnInfo("media", (s, r) =>
            {
                string content = (string)Dir.Root["media"]?[(string)r["name"] ?? ""];
                return content == null ? new JObject { ["err"] = "NO_DATA" } : new JObject { ["content"] = content };
            });
            foreach (string type in new[] { "SMS", "WHATSAPP", "WEB" })
                OnCommand(type.ToLower(), type.ToLower() + " <from> <to user> <text>", a =>
                {
                    string refusal = gatewayRefusal(Dir.FindUser(a[1]), type);
                    if (refusal != null) throw new Exception(a[1] + ": " + refusal);
                    deliver(a, new JObject { ["X-Chat-Type"] = type });
                });
            OnCommand("media", "media <from> <to user> <media name>", a => deliver(a, new JObject { ["X-Message-Content"] = "media" }));
            OnCommand("location", "location <from> <to user> <lat:N,lng:N>", a => deliver(a, new JObject { ["X-Message-Content"] = "location" }));
        }

        string gatewayRefusal(JObject user, string type)
        {
            string field = type == "SMS" ? "smsAllowed" : type == "WHATSAPP" ? "whatsappAllowed" : null;
            return user == null ? "no such user" : field != null && (bool?)user[field] == false ? "refused (" + field + " is false)" : null;
        }

        void deliver(string[] a, JObject headers)
        {
            string text = a[2] + string.Concat(a.Skip(3).Select(word => " " + word));
            if (relay(a[0], a[1], text, headers) != "Delivered") throw new Exception("no such user " + a[1]);
        }
    }
}
