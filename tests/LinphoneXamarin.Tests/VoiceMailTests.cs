// The voicemail and bug-report jobs, each from the Host start with the user logged in by QR.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;

namespace LinphoneXamarin.Tests
{
    /// <summary>
    /// Each test logs Alice in on a data folder it fills first, then drives the app while checking
    /// the PBX's log lines and the files left in that folder.
    /// </summary>
    public class VoiceMailTests
    {
        /// <summary>
        /// Base64 audio every message carries; the test compares the saved file with its decoded
        /// bytes.
        /// </summary>
        const string wav = "UklGRigAAABXQVZFZm10IBAAAAABAAEAQB8AAEAfAAABAAgAZGF0YQQAAACAoIBg";

        // Alice's mailbox: a new message from Bob (a directory user) and a saved one from an outside number.
        static readonly string directory = @"{ ""version"": ""9.2.1"", ""supportEmails"": [""support@pbx.example""], ""users"": [
            { ""userName"": ""1001"", ""password"": ""pw1001"", ""displayName"": ""Alice Archer"", ""number"": ""1001"", ""vmMessages"": [
                { ""id"": ""1"", ""from"": ""1002"", ""time"": 1765620000, ""duration"": 12, ""status"": ""NEW"", ""audio"": ""WAV"" },
                { ""id"": ""2"", ""from"": ""5550123"", ""time"": 1765530000, ""duration"": 40, ""status"": ""SAVED"", ""audio"": ""WAV"" } ] },
            { ""userName"": ""1002"", ""password"": ""pw1002"", ""displayName"": ""Bob Baker"", ""number"": ""1002"" } ] }".Replace("WAV", wav);

        /// <summary>Starts the app on a data folder that prepare fills first, and logs Alice in by her QR.</summary>
        static HostProcess loginAlice(PbxProcess pbx, Action<string> prepare)
        {
            // A folder the test fills before the app starts, so files already present at start can
            // be checked.
            string data = Directory.CreateTempSubdirectory("phone-").FullName;
            prepare(data);
            var app = HostProcess.LogIn(pbx, "1001", dataDir: data);
            app.WaitFor("== Alice Archer");
            return app;
        }

        [Fact]
        public void VoicemailListsPlaysSavesDeletesAndShowsBusy()
        {
            using var pbx = new PbxProcess(directory);
            using var app = loginAlice(pbx, data =>
            {
                // Sixteen one-byte .wav files that must be gone once a message is fetched.
                for (int i = 0; i < 16; i++) File.WriteAllBytes(Path.Combine(data, "old" + i + ".wav"), new byte[1]);
            });
            app.Send("tap Voicemail");
            string screen = app.WaitFor("Bob Baker");
            // A directory caller shows by display name, then status and number; the outside caller
            // only by number.
            Assert.Matches(@"Label: Bob Baker\s+Label: NEW\s+Label: 1002", screen);
            Assert.Matches(@"Label: SAVED\s+Label: 5550123", screen);

            // Tapping fetches, saves (the 16 .wav files already there are cleared first) and plays the message.
            app.Send("tap Bob Baker");
            app.WaitFor("Played: Bob Baker");
            string saved = Path.Combine(app.DataDir, "VMAudio1.wav");
            Assert.Contains("[sound] " + saved, app.Output);
            // Only the fetched message's file remains, and it holds exactly the decoded audio.
            Assert.Equal(new[] { saved }, Directory.GetFiles(app.DataDir, "*.wav"));
            Assert.Equal(Convert.FromBase64String(wav), File.ReadAllBytes(saved));

            app.Send("tap Save");
            pbx.WaitFor("VOICEMAIL 1001 message 1 SAVED");
            // Save reaches the PBX, and the list row changes from NEW to SAVED.
            app.WaitFor("Label: Bob Baker\n    Label: SAVED");

            app.Send("tap 5550123");
            app.Send("tap Delete");
            pbx.WaitFor("VOICEMAIL 1001 message 2 DELETED");
            // Polls up to 100 times, 200 ms apart, until the deleted message leaves the screen.
            for (int i = 0; i < 100 && app.Screen().Contains("5550123"); i++) app.Send("wait 200");
            Assert.DoesNotContain("5550123", app.Screen());

            // A new message: the PBX's message-waiting NOTIFY updates the counters and the shown list.
            Assert.Equal("ok", pbx.Send("voicemail 1001 1002"));
            app.WaitFor("Label: Bob Baker\n    Label: NEW");
            // After the delete and the save, the new message is the only one, so the counter file
            // holds 1.
            Assert.Equal("1", File.ReadAllText(Path.Combine(app.DataDir, "VMCounter")));

            Assert.Equal("ok", pbx.Send("vmbusy 1001 on"));
            // With the PBX's voicemail set to busy, fetching a message shows the busy text instead
            // of playing it.
            app.Send("tap Bob Baker");
            app.WaitFor("Voicemail is busy, try again later");
        }

        [Fact]
        public void BugReportMailsTheReportWithTheZippedCurrentAndPreviousLogs()
        {
            // A current log at the size limit (5,000,000 characters) is rotated to the previous log at start.
            var text = new StringBuilder();
            // Appends lines until the text reaches 5,000,000 characters, so the cut below is at
            // least that long.
            for (int i = 0; text.Length < 5000000; i++) text.Append("DEBUG | 2026-01-01 10:00:00,000 | Test |  |  | line " + i + "\n\r");
            // Cut to exactly 5,000,000 characters, the size limit that rotates the log at start.
            string big = text.ToString(0, 5000000);
            using var pbx = new PbxProcess(directory);
            using var app = loginAlice(pbx, data =>
            {
                Directory.CreateDirectory(Path.Combine(data, "FenlerenTouchLogs"));
                // Placed as the current log before the app starts, so the start rotates it.
                File.WriteAllText(Path.Combine(data, "FenlerenTouchLogs", "anxTouch.log"), big);
            });

            app.Send("tap Bug Report");
            app.Send("tap Send");
            Assert.Contains("Title Is Missing", app.Screen());
            app.Send("type titleEnrty Calls drop");
            app.Send("type descriptionEntry after a minute");
            app.Send("tap Send");
            // With a title, Send still waits while the log files are being processed.
            Assert.Contains("Still Processing Log Files, Try Again Soon", app.Screen());

            // This print marks the end of log processing, so Send now goes through.
            app.WaitPrinted("logPath is: ");
            app.Send("tap Send");
            app.WaitPrinted("[mail]");
            string zip = Path.Combine(app.DataDir, "FenlerenTouchZip", "anxTouch.zip");
            string mail = app.Output.Split('\n').Single(l => l.StartsWith("[mail]"));
            // The recipient comes from the directory's supportEmails, the subject from the title
            // and the body from the description.
            Assert.Contains("to=support@pbx.example subject=Calls drop body=\\nDescription:\\nafter a minute", mail);
            foreach (string line in new[] { "A-touch Version: 1.0.0", "Platform: Android", "Device ID: ", "User ID: 1001",
                "Login sip Address: 127.0.0.1:" + pbx.Port, "version: 9.2.1", "attachments=" + zip })
                Assert.Contains(line, mail);
            app.WaitFor("== Alice Archer");

            using var archive = ZipFile.OpenRead(zip);
            // The zip holds the current and the rotated log, compared in ordinal order.
            Assert.Equal(new[] { "anxTouch.log", "anxTouch_prev.log" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
            using var previous = new StreamReader(archive.GetEntry("anxTouch_prev.log").Open());
            // The previous log is the rotated start file, byte for byte.
            Assert.Equal(big, previous.ReadToEnd());
            using var current = new StreamReader(archive.GetEntry("anxTouch.log").Open());
            // The current log was begun in this run and records the bug report.
            Assert.Contains("Bug_Report", current.ReadToEnd());
        }
    }
}
