// The chats and messages jobs through the launcher against the PBX stand-in, and the media
// file name rule.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LinphoneXamarin.Util;
using Xunit;

namespace LinphoneXamarin.Tests
{
    public class ChatsTests
    {
        const string MapButton = "\uf59f", DeleteLabel = "\uf1f8";

        /// <summary>
        /// Opens the chats tab straight after login. Unlike the other test logins, this one does
        /// not wait for the tr87 SUBSCRIBE.
        /// </summary>
        static HostProcess login(PbxProcess pbx, string user, IDictionary<string, string> env = null)
        {
            var host = HostProcess.LogIn(pbx, user, env);
            host.Send("tap chatsTab");
            return host;
        }

        [Fact]
        public void ChatsTabListsChatsByTypeWithPreviewTimeAndBadge()
        {
            using var pbx = new PbxProcess();
            using var alice = login(pbx, "1001");
            alice.WaitFor("Start Chatting");
            pbx.Send("message 1002 1001 Meeting at 3pm");
            pbx.Send("message 1002 1001 Bring the slides please");
            // Over a second apart, so the SMS is strictly newer than both messages and sorts
            // first.
            Thread.Sleep(1100);
            pbx.Send("sms 5550199 1001 Running late");
            string screen = alice.WaitFor("5550199");
            // Previews are cut after 12 characters: "Bring the slides please" shows as "Bring the
            // sl...".
            Assert.Contains("Label: Bring the sl...", screen);
            Assert.Contains("Label: Running late", screen);
            // Unread badges: 2 for the two messages from 1002 and 1 for the SMS.
            Assert.Contains("Button: 2", screen);
            Assert.Contains("Button: 1", screen);
            Assert.Matches(@"Label: \d\d:\d\d", screen);
            Assert.True(screen.IndexOf("5550199") < screen.IndexOf("Bob Baker"), "newest chat first");

            // The type picker filters the list. A type with no chats shows the empty prompt.
            alice.Send("tap selectedChatTypeLbl");
            alice.Send("tap sms");
            screen = alice.Screen();
            Assert.Contains("5550199", screen);
            Assert.DoesNotContain("Bob Baker", screen);
            alice.Send("tap selectedChatTypeLbl");
            alice.Send("tap whatsapp");
            Assert.Contains("Start Chatting", alice.Screen());
        }

        [Fact]
        public void SentMessageReachesTheOtherUserIsKeptOverARestartAndIsReadWhenShown()
        {
            using var pbx = new PbxProcess();
            using var alice = login(pbx, "1001");
            string data;
            using (var before = login(pbx, "1002"))
            {
                // Keeps this user's data folder after disposal, so the restart below finds the
                // same account and chats.
                before.KeepData = true;
                data = before.DataDir;
                alice.Send("tap favoritesTab");
                alice.WaitFor("Bob Baker");
                alice.Send("tap Bob Baker");
                alice.Send("answer Message");
                alice.WaitFor("== Bob Baker");
                alice.Send("type messageEntry Hello Bob");
                alice.Send("tap sendBtn");
                Assert.Contains("Button: 1", before.WaitFor("Hello Bob"));
            }
            // The first run must be fully gone before the same data folder is started again.
            pbx.WaitFor("DISCONNECT 1002");
            using var bob = new HostProcess(dataDir: data);
            pbx.WaitFor("SUBSCRIBE tr87 from 1002");
            bob.Send("tap chatsTab");
            // The unread badge survives the restart.
            Assert.Contains("Button: 1", bob.WaitFor("Hello Bob"));

            bob.Send("tap Alice Archer");
            // Opening the chat sends the read receipt to the sender.
            pbx.WaitFor("READ from 1002 to 1001 delivered");
            bob.WaitFor("#messageEntry");
            alice.Send("type messageEntry Are you there?");
            // The Enter key sends the message just as the send button does.
            alice.Send("enter messageEntry");
            bob.WaitFor("Label #lbl: Are you there?");
            bob.Send("type messageEntry Yes");
            bob.Send("tap sendBtn");
            alice.WaitFor("Label #lbl: Yes");
            // The sender's app log records the message as Displayed once the reader has it open.
            Assert.Contains("state Displayed", File.ReadAllText(Path.Combine(alice.DataDir, "FenlerenTouchLogs", "anxTouch.log")));
            bob.Send("back");
            // After reading, the chat list shows no badge.
            Assert.DoesNotContain("Button: 1", bob.WaitFor("Label: Yes"));
        }

        [Fact]
        public void DeletingAMessageOrAChatAsksFirst()
        {
            using var pbx = new PbxProcess();
            using var alice = login(pbx, "1001");
            pbx.Send("message 1002 1001 Typo");
            pbx.Send("message 1002 1001 Old news");
            alice.WaitFor("Old news");
            alice.Send("tap Bob Baker");
            alice.WaitFor("Typo");
            // A long press selects the message, and deleting it needs a Yes.
            alice.Send("press Typo");
            alice.Send("tap deleteBtn");
            alice.Send("answer Yes");
            Assert.DoesNotContain("Typo", alice.WaitFor("Old news"));
            alice.Send("back");
            alice.Send("tap " + DeleteLabel);
            alice.WaitFor("Are you sure you want to delete this chat?");
            // No keeps the chat and its messages.
            alice.Send("answer No");
            Assert.Contains("Old news", alice.Screen());
            alice.Send("tap " + DeleteLabel);
            alice.Send("answer Yes");
            alice.WaitFor("Start Chatting");
        }

        [Fact]
        public void MediaDownloadsOnTapAndLocationOpensTheMap()
        {
            using var pbx = new PbxProcess();
            // a phone in German writes decimals with a comma; the location's numbers still have a point
            using var alice = login(pbx, "1001", new Dictionary<string, string> { ["LC_ALL"] = "de_DE.UTF-8" });
            pbx.Send("media 1002 1001 docs/welcome.txt");
            // Location arrives as "lat:..,lng:..". The second location, "somewhere", cannot be
            // read and leads to the map error at the end.
            pbx.Send("location 1002 1001 lat:32.08,lng:34.78");
            pbx.Send("media 1003 1001 docs/missing.pdf");
            pbx.Send("location 1003 1001 somewhere");
            alice.WaitFor("Carol Clark");
            alice.Send("tap Bob Baker");
            alice.WaitFor("welcome.txt");
            alice.Send("tap welcome.txt");
            string file = Path.Combine(alice.DataDir, "cache", "welcome.txt");
            // Polls for up to 200 × 100 ms = 20 s for the download to land in the cache.
            for (int i = 0; i < 200 && !File.Exists(file); i++) Thread.Sleep(100);
            Assert.Equal("Welcome to the team!\n", File.ReadAllText(file));
            // The map gets "lat,lng" with point decimals, even under the German locale set above.
            Assert.Contains("[map] 32.08,34.78", alice.Send("tap " + MapButton));

            alice.Send("back");
            alice.Send("tap Carol Clark");
            alice.WaitFor("missing.pdf");
            alice.Send("tap missing.pdf");
            alice.WaitFor("There was a problem loading the file");
            alice.Send("answer Ok");
            alice.Send("tap " + MapButton);
            alice.WaitFor("There was a problem showing map");
        }

        [Fact]
        public void SmsAndWhatsappOnlyWhereThePbxAllows()
        {
            using var pbx = new PbxProcess();
            // The test expects the PBX to allow SMS and WhatsApp for 1001 but not for 1003.
            using var carol = login(pbx, "1003");
            using var alice = login(pbx, "1001");
            foreach (var host in new[] { carol, alice })
            {
                host.Send("tap dialTab");
                host.Send("type inumber 5550199");
                host.Send("tap More");
            }
            // Tapping a disabled button makes Send throw InvalidOperationException with "disabled"
            // in its message.
            Assert.Contains("disabled", Assert.Throws<InvalidOperationException>(() => carol.Send("tap smsBtn")).Message);
            Assert.Contains("disabled", Assert.Throws<InvalidOperationException>(() => carol.Send("tap whatsappBtn")).Message);
            alice.Send("tap whatsappBtn");
            alice.WaitFor("#messageEntry");
            alice.Send("type messageEntry On my way");
            alice.Send("tap sendBtn");
            pbx.WaitFor("WHATSAPP from 1001 to 5550199 sent: On my way");
        }

        [Fact]
        public void MediaNameShowsTheFileNameCutAt20Characters()
        {
            var converter = new TrimmedMessageMediaNameConverter();
            Assert.Equal("welcome.txt", converter.Convert("docs/welcome.txt", typeof(string), null, null));
            // The name after the last "/" has 26 characters, so it is cut to its first 17 plus
            // "...", which makes 20.
            Assert.Equal("quarterly_report_...", converter.Convert("docs/2024/quarterly_report_final.pdf", typeof(string), null, null));
            // Null gives an empty string.
            Assert.Equal("", converter.Convert(null, typeof(string), null, null));
        }
    }
}
