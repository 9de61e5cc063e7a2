// Calls: dialling, the call screen, incoming calls, calls in progress, the call bar and Android
// telecom, each from the Host start logged in by QR against the PBX stand-in.
using System.Collections.Generic;
using Xunit;

namespace LinphoneXamarin.Tests
{
    /// <summary>
    /// Each test starts its own PBX process on a directory from directory() and logs in one or two
    /// Host processes. The using declarations stop them when the test ends, so no call state
    /// carries over between tests.
    /// </summary>
    public class CallsTests
    {
        /// <summary>
        /// The directory has three users and three numbers. Only user 1001 gets favourites and the
        /// conference flag, which the last test turns off. 2000 answers by itself and 2001 is busy.
        /// 2002 rings until a test sends "answer 2002". 9999 is in neither list, which the failure
        /// case relies on.
        /// </summary>
        static string directory(bool conference = true) => @"{ ""users"": [
  { ""userName"": ""1001"", ""password"": ""a1"", ""displayName"": ""Alice Archer"", ""number"": ""1001"", ""presence"": ""ONLINE"",
    ""favorites"": [""1002"", ""2002""], ""conference"": " + (conference ? "true" : "false") + @" },
  { ""userName"": ""1002"", ""password"": ""b2"", ""displayName"": ""Bob Baker"", ""number"": ""1002"", ""presence"": ""ONLINE"" },
  { ""userName"": ""1003"", ""password"": ""c3"", ""displayName"": ""Carol Clark"", ""number"": ""1003"", ""presence"": ""ONLINE"" } ],
  ""numbers"": [ { ""number"": ""2000"", ""name"": ""Echo desk"", ""behaviour"": ""answer"" },
    { ""number"": ""2001"", ""name"": ""Busy line"", ""behaviour"": ""busy"" },
    { ""number"": ""2002"", ""name"": ""Reception"", ""behaviour"": ""ring"", ""group"": true } ] }";

        static HostProcess login(PbxProcess pbx, string user, IDictionary<string, string> env = null)
        {
            // HostProcess.LogIn already waits for the main screen. Waiting as well for the PBX to
            // log the user's SUBSCRIBE tr87 means a test's first step only runs once that
            // subscription has reached the PBX.
            var host = HostProcess.LogIn(pbx, user, env);
            pbx.WaitFor("SUBSCRIBE tr87 from " + user);
            return host;
        }

        static void dial(HostProcess host, string number, string button = "Call")
        {
            // Switching to the dial tab first makes this work from any page. The number then goes
            // into the inumber entry. "Video" can replace the default "Call" button to start a
            // video call.
            host.Send("tap dialTab");
            host.Send("type inumber " + number);
            host.Send("tap " + button);
        }

        // Echo desk answered and held, Reception answered and in front.
        static void twoCalls(HostProcess host, PbxProcess pbx)
        {
            // 2000 answers by itself, so the first call reaches Connected. 2002 rings until the
            // PBX is told to answer it. The more button only shows once the second call is up,
            // which is why the helper waits for it last.
            dial(host, "2000");
            host.WaitFor("statelbl: Connected");
            host.Send("tap addCall");
            dial(host, "2002");
            host.WaitFor("statelbl: Ringing...");
            pbx.Send("answer 2002");
            host.WaitFor("#moreBtn");
        }

        [Fact]
        public void DialingTypesTheNumberAndCallsItWithTheContactsName()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            host.WaitFor("nameLbl: Bob Baker");
            host.Send("tap dialTab");
            // Tapping Call with an empty entry must leave the dial tab on screen, which the next
            // line checks.
            host.Send("tap Call");
            Assert.Contains("#dialTab", host.Screen());
            // The letter keys stand for their digits, so 1, 0, ABC and WXYZ give 1029. The long
            // press on zeroBtn then adds "+", giving "1029+".
            foreach (string key in new[] { "1", "0", "ABC", "WXYZ" }) host.Send("tap " + key);
            host.Send("press zeroBtn");
            host.WaitFor("inumber: 1029+");
            host.Send("tap clearBtn");
            // Each tap of clearBtn removes one character: 1029+ becomes 1029, then 102. The "\n"
            // in the wait keeps "1029" from also matching.
            host.Send("tap clearBtn");
            host.WaitFor("inumber: 102\n");
            // A long press on clearBtn empties the entry, so its screen line ends right after
            // "Entry #inumber".
            host.Send("press clearBtn");
            host.WaitFor("Entry #inumber\n");
            // User 1002 is not logged in. The test only checks that the call screen named the
            // contact and that the PBX saw a video call, then waits for the dial tab to come back.
            dial(host, "1002", "Video");
            host.WaitFor("namelbl: Bob Baker");
            pbx.WaitFor("1001 -> 1002 video");
            host.WaitFor("#dialTab");

            host.Send("tap Keypad");
            foreach (string key in new[] { "2", "0", "0", "+" }) host.Send("tap " + key);
            host.Send("press 0");
            host.WaitFor("Label: 2000+");
            host.Send("tap \uF55A");
            host.WaitFor("Label: 2000\n");
            host.Send("tap \uF095");
            host.WaitFor("namelbl: Echo desk");
            pbx.WaitFor("1001 -> 2000");
        }

        [Fact]
        public void AnOutgoingCallShowsItsProgressAndAFailureShowsOnTheCallScreenAndBar()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            dial(host, "2002");
            // WaitFor returns the screen that matched, so the three asserts check the same Ringing
            // snapshot. Before the answer, the Terminate button is there but the hold button is
            // not.
            string ringing = host.WaitFor("statelbl: Ringing...");
            Assert.Contains("namelbl: Reception", ringing);
            Assert.Contains("#Terminate", ringing);
            Assert.DoesNotContain("#hold", ringing);
            pbx.Send("answer 2002");
            string talking = host.WaitFor("#hold");
            // Once the call is answered, every in-call control must be on one screen together with
            // the Connected state and the dialled number.
            foreach (string shown in new[] { "statelbl: Connected", "aliaslbl: 2002", "#muteBtn", "#addCall", "#hold", "ImageButton #video:", "#dialPadBtn", "#Terminate" })
                Assert.Contains(shown, talking);
            // The timer reaching 00:00:02 shows it keeps counting while the call is connected.
            host.WaitFor("timeLbl: 00:00:02");
            host.Send("tap Terminate");
            // Hanging up from the app makes the PBX log the reason None.
            pbx.WaitFor("ended (None)");
            host.WaitFor("#dialTab");
            dial(host, "2001");
            // A failed call must show its reason both on the call screen (infoLbl) and on the bar
            // (tempLabel).
            host.WaitFor("infoLbl: Busy");
            host.WaitFor("tempLabel: Busy");
            dial(host, "9999");
            host.WaitFor("infoLbl: Call Failed");
            host.WaitFor("tempLabel: Call Failed");
        }

        [Fact]
        public void IncomingCallsAreDeclinedAnsweredWithVideoOrAnsweredHoldingTheCallInProgress()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            // The PBX places a call from 1003 to 1001, although 1003 has no Host.
            pbx.Send("call 1003 1001");
            Assert.Contains("namelbl: Carol Clark", host.WaitFor("statelbl: Incoming Call"));
            // On an incoming call, Terminate declines it, and the PBX logs the reason Declined.
            host.Send("tap Terminate");
            pbx.WaitFor("ended (Declined)");
            host.WaitFor("#dialTab");
            pbx.Send("call 2000 1001 video");
            host.WaitFor("#videoAnswer");
            host.Send("tap videoAnswer");
            pbx.WaitFor("answered video");
            host.WaitFor("video: video_active.png");
            pbx.Send("call 1003 1001");
            // A second incoming call during a connected call shows the answer-and-hold image. It
            // also offers AnswerAndTerminate and no hold button.
            string second = host.WaitFor("Answer: answerhold.png");
            Assert.Contains("#AnswerAndTerminate", second);
            Assert.DoesNotContain("#hold", second);
            host.Send("tap Answer");
            // Answering puts the call in progress on hold, as the PBX's "held by 1001" line shows,
            // and brings 1003's call to the front.
            pbx.WaitFor("held by 1001");
            host.WaitFor("namelbl: Carol Clark");
            Assert.DoesNotContain("ImageButton #video:", host.WaitFor("#moreBtn"));
        }

        [Fact]
        public void DuringACallHoldMuteRoutesKeysAndVideoWork()
        {
            using var pbx = new PbxProcess(directory());
            // PHONE_BLUETOOTH gives only this Host a Bluetooth route, so its route choice lists
            // Bluetooth next to Earpiece.
            using var alice = login(pbx, "1001", new Dictionary<string, string> { ["PHONE_BLUETOOTH"] = "1" });
            using var bob = login(pbx, "1002");
            dial(alice, "1002");
            bob.WaitFor("#Answer");
            bob.Send("tap Answer");
            alice.WaitFor("statelbl: Connected");
            alice.Send("tap hold");
            alice.WaitFor("hold: hold_active.png");
            bob.WaitFor("statelbl: Held by the other side");
            // A second tap on hold resumes the call, and the other side goes back to Connected.
            alice.Send("tap hold");
            bob.WaitFor("statelbl: Connected");
            alice.Send("tap muteBtn");
            alice.WaitFor("muteBtn: mute_active.png");
            alice.Send("tap speakerBtn");
            Assert.Contains("Label: Bluetooth", alice.WaitFor("Label: Earpiece"));
            alice.Send("tap Speaker");
            alice.WaitFor("speakerBtn: speaker.png");
            alice.Send("tap dialPadBtn");
            // A key on the in-call pad reaches the PBX as a DTMF digit from 1001.
            alice.Send("tap 5");
            pbx.WaitFor("DTMF 5 from 1001");
            alice.Send("tap Hide");
            alice.Send("tap video");
            // A video request stays Pending until the other side accepts the prompt with "answer
            // yes".
            alice.WaitFor("videoLbl: Pending");
            bob.WaitFor("Do you want to switch to video");
            bob.Send("answer yes");
            Assert.Contains("video: video_active.png", alice.WaitFor("videoLbl: Video"));
        }

        [Fact]
        public void TwoCallsAreSwappedTransferredAndMergedIntoAConferenceThatLosesAParticipant()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            using var bob = login(pbx, "1002");
            dial(host, "1002");
            bob.WaitFor("#Answer");
            bob.Send("tap Answer");
            host.WaitFor("statelbl: Connected");
            host.Send("tap addCall");
            dial(host, "2000");
            // 2000 answers by itself, so the more button appears once the second call is up.
            host.WaitFor("#moreBtn");
            host.Send("tap moreBtn");
            // The shuffle entry swaps the calls, bringing the held call to 1002 back to the front.
            host.Send("tap ic_shuffle.png");
            host.WaitFor("namelbl: Bob Baker");
            host.Send("tap moreBtn");
            // The forward entry joins the two calls to each other: 1002 then sees Echo desk with
            // its number, and the Host goes back to the dial tab.
            host.Send("tap ic_phone_forwarded.png");
            pbx.WaitFor("connected by transfer");
            Assert.Contains("aliaslbl: 2000", bob.WaitFor("namelbl: Echo desk"));
            host.WaitFor("#dialTab");
            // Ending the joined call first leaves 2000 free for twoCalls.
            pbx.Send("hangup 2000");
            twoCalls(host, pbx);
            host.Send("tap moreBtn");
            host.Send("tap conference.png");
            // Merging shows two participants. The participant label is cut to "Recept..", which
            // the assert matches.
            Assert.Contains("Label: Recept..", host.WaitFor("namelbl: Conference 2 Participants"));
            // When one participant hangs up, the conference stays and its count drops to one.
            pbx.Send("hangup 2002");
            host.WaitFor("namelbl: Conference 1 Participants");
        }

        [Fact]
        public void TheCallBarLeadsBackToTheCall()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            dial(host, "2000");
            host.WaitFor("statelbl: Connected");
            host.Send("tap addCall");
            host.WaitFor("infoLabel: Tap to return to the call");
            // Tapping the bar's text returns to the call screen of the call in progress.
            host.Send("tap Tap to return to the call");
            host.WaitFor("namelbl: Echo desk");
            host.Send("tap Terminate");
            host.WaitFor("#dialTab");
            host.Send("tap Keypad");
            // This is the same check with the call placed from the Keypad page instead of the dial
            // tab.
            foreach (string key in new[] { "2", "0", "0", "0", "\uF095" }) host.Send("tap " + key);
            host.WaitFor("statelbl: Connected");
            host.Send("tap addCall");
            host.WaitFor("infoLabel: Tap to return to the call");
            host.Send("tap Tap to return to the call");
            host.WaitFor("namelbl: Echo desk");
        }

        [Fact]
        public void TelecomConnectionsAnswerHangUpAndPlaceCalls()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            pbx.Send("call 2000 1001");
            host.WaitFor("statelbl: Incoming Call");
            // "telecom in" prints the incoming connection's state, which must be Ringing while the
            // app shows the incoming call.
            Assert.Contains("[telecom] Ringing", host.Send("telecom in"));
            host.Send("telecom answer");
            pbx.WaitFor("answered");
            // Telecom states are printed lines rather than screen text, so WaitPrinted is used
            // here.
            host.WaitPrinted("[telecom] Active");
            host.Send("telecom hangup");
            host.WaitPrinted("[telecom] Disconnected (2)");
            Assert.Contains("[telecom] Dialing", host.Send("telecom out 2002"));
            pbx.WaitFor("1001 -> 2002");
            host.WaitFor("namelbl: Reception");
        }

        [Fact]
        public void AnswerAndEndEndsTheCallInProgress()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            dial(host, "2000");
            // The second space-separated word of the matched PBX text is kept to wait for that
            // call's end. Text beginning "CALL 7 ..." would give "7".
            string echo = pbx.WaitFor("1001 -> 2000").Split(' ')[1];
            host.WaitFor("statelbl: Connected");
            pbx.Send("call 1003 1001");
            host.WaitFor("#AnswerAndTerminate");
            host.Send("tap AnswerAndTerminate");
            pbx.WaitFor("CALL " + echo + " ended");
            // After answer-and-end, 1003's call is in front, and its screen offers the video
            // button.
            Assert.Contains("namelbl: Carol Clark", host.WaitFor("ImageButton #video:"));
        }

        [Fact]
        public void ARefusedConferenceGivesUpAfterItsWait()
        {
            // With conference false for 1001, the PBX refuses the merge.
            using var pbx = new PbxProcess(directory(conference: false));
            using var host = login(pbx, "1001");
            twoCalls(host, pbx);
            host.Send("tap moreBtn");
            host.Send("tap conference.png");
            host.WaitFor("statelbl: Loading Conference");
            // The give-up text must replace Loading Conference within 15 seconds.
            host.WaitFor("statelbl: conference Can't Initiate", 15000);
        }
    }
}
