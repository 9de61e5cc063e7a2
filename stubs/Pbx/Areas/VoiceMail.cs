// Stand-in for the company PBX (voicemail): each user's mailbox (users[].vmMessages: id, from, time
// (unix s), duration (s), status NEW/SAVED, audio (base64 wav)), the app's list/audio/command requests,
// message-waiting NOTIFYs (ISSUE_MWI) and the typed commands `voicemail` and `vmbusy`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pbx
{
    public partial class PbxServer
    {
        /// <summary>Users whose mailbox answers BUSY.</summary>
        readonly HashSet<string> vmBusyUsers = new HashSet<string>();
        /// <summary>The last message id given; ids are never reused.</summary>
        int vmLastId;

        partial void RegisterVoiceMail()
        {
            vmLastId = Dir.Users.SelectMany(mailbox).Select(m => (int?)m["id"] ?? 0).DefaultIfEmpty(0).Max();
            OnInfo("vmList", (s, r) => vmBusy(s) ?? new JObject
            {
                ["messages"] = new JArray(mailbox(s.User).Select(m => new JObject
                {
                    ["id"] = m["id"], ["from"] = m["from"], ["name"] = Dir.NameOf((string)m["from"]),
                    ["time"] = m["time"], ["duration"] = m["duration"], ["status"] = m["status"],
                })),
            });
            OnInfo("vmAudio", (s, r) =>
            {
                var m = vmMessage(s, r);
                return vmBusy(s) ?? (m?["audio"] == null ? new JObject { ["err"] = "NO_DATA" }
                    : new JObject { ["audio"] = m["audio"] });
            });
            OnInfo("vmCommand", (s, r) =>
            {
                if (vmBusy(s) is JObject busy) return busy;
                var m = vmMessage(s, r);
                string status = (string)r["status"];
                if (status != "SAVED" && status != "DELETED") return new JObject { ["err"] = "NOT_SUPPORTED" };
                if (m == null) return new JObject { ["err"] = "NO_DATA" };
                if (status == "DELETED") m.Remove();
                else m["status"] = status;
                Log($"VOICEMAIL {s.UserName} message {m["id"]} {status}");
                notifyMwi(s.User);
                return new JObject();
            });
            OnCommand("vmbusy", "vmbusy <user> on|off   (its mailbox answers BUSY)", a =>
            {
                if (a[1] == "on") vmBusyUsers.Add(a[0]); else vmBusyUsers.Remove(a[0]);
            });
            OnCommand("voicemail", "voicemail <toUser> <fromNumber>   (leaves a new message)", a =>
            {
                var u = Dir.FindUser(a[0]) ?? throw new Exception("no such user " + a[0]);
                int id = ++vmLastId;
                mailbox(u).Add(new JObject { ["id"] = id.ToString(), ["from"] = a[1], ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                    ["duration"] = 1, ["status"] = "NEW", ["audio"] = toneWav() });
                Log($"VOICEMAIL {a[0]} message {id} NEW from {a[1]}");
                notifyMwi(u);
            });
        }

        JArray mailbox(JObject user) => (JArray)(user["vmMessages"] ??= new JArray());

        JObject vmMessage(Session s, JObject r) => mailbox(s.User).OfType<JObject>().FirstOrDefault(m => (string)m["id"] == (string)r["messageId"]);

        JObject vmBusy(Session s) => vmBusyUsers.Contains(s.UserName) ? new JObject { ["err"] = "BUSY" } : null;

        /// <summary>Message waiting: the mailbox (the user's voice-mail number) and how many messages are new.</summary>
        void notifyMwi(JObject user) => Notify((string)user["userName"], new JObject
        {
            ["type"] = "ISSUE_MWI", ["vmId"] = user["voiceMail"] ?? user["userName"],
            ["counter"] = mailbox(user).Count(m => (string)m["status"] == "NEW"),
        });

        /// <summary>A 25 ms 8 kHz 8-bit mono 400 Hz square tone as base64 wav: the audio of messages left by `voicemail`.</summary>
        static string toneWav()
        {
            const int n = 200;
            var wav = new MemoryStream();
            var w = new BinaryWriter(wav);
            w.Write("RIFF"u8); w.Write(36 + n); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8); w.Write("data"u8); w.Write(n);
            for (int i = 0; i < n; i++) w.Write((byte)(i / 10 % 2 == 0 ? 160 : 96));
            return Convert.ToBase64String(wav.ToArray());
        }
    }
}
