// The recent calls jobs, each from the Host start logged in as Alice (1001) against the PBX stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LinphoneXamarin.Tests
{
    public class RecentsTests
    {
        /// <summary>
        /// Texts the list shows for an incoming direction, an outgoing direction and the call-back
        /// button; the tests find them inside a row's '|'-joined texts and tap CALL by its text.
        /// </summary>
        const string IN = "\uf060", OUT = "\uf061", CALL = "\uf095";
        /// <summary>
        /// Read once per test run, so every call(...) time and the app's "today" share one
        /// reference point.
        /// </summary>
        static readonly long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        /// <summary>
        /// Local midnight, not UTC, so the calls call(...) places today fall under the app's
        /// "Today" header and daysAgo calls fall on the expected local date.
        /// </summary>
        static readonly long midnight = new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();

        // Alice's call log holds the calls; Bob (1002) is busy and Alice's favourite, Carol (1003) is online.
        static string directory(params string[] calls) => @"{ ""users"": [
            { ""userName"": ""1001"", ""password"": ""a1"", ""displayName"": ""Alice Archer"", ""number"": ""1001"", ""favorites"": [""1002""],
              ""callLogs"": [" + string.Join(",", calls) + @"] },
            { ""userName"": ""1002"", ""password"": ""b2"", ""displayName"": ""Bob Baker"", ""number"": ""1002"", ""presence"": ""BUSY"" },
            { ""userName"": ""1003"", ""password"": ""c3"", ""displayName"": ""Carol Clark"", ""number"": ""1003"", ""presence"": ""ONLINE"" } ] }";

        // A call of today (secondsAgo, but not before midnight) or of daysAgo days back at noon.
        static string call(string peer, string direction, long secondsAgo, int daysAgo = 0) =>
            $"{{\"peer\":\"{peer}\",\"direction\":\"{direction}\",\"time\":{(daysAgo == 0 ? Math.Max(midnight, now - secondsAgo) : midnight - daysAgo * 86400 + 43200 - secondsAgo)}}}";

        /// <summary>
        /// Waiting for the PBX to log that it served chunk 0 of 1001's call log means the first
        /// page has been requested before the tab is tapped and read.
        /// </summary>
        static HostProcess recentTab(PbxProcess pbx)
        {
            var host = HostProcess.LogIn(pbx, "1001");
            pbx.WaitFor("callLogs 1001 chunk 0");
            host.Send("tap recentTab");
            return host;
        }

        // The recent list as shown: "#<day>" for a day header, the texts of a row joined by '|'.
        static List<string> rows(string screen)
        {
            var rows = new List<string>();
            bool inList = false;
            // Only lines after the "#callsLogList" line that keep its two-space indent belong to
            // the list; the first line with less indent ends it, and lines before the first cell
            // are skipped because rows is still empty.
            foreach (string line in screen.Split('\n'))
            {
                if (line.Contains("#callsLogList")) inList = true;
                else if (inList && !line.StartsWith("  ")) inList = false;
                else if (inList && line.Trim() == "ViewCell") rows.Add("#");
                else if (inList && line.Trim() == "CallLogCell") rows.Add("");
                else if (inList && rows.Count > 0)
                {
                    // A bare "Label:" counts as an empty text, so a one-call row still gets its
                    // empty count slot, as in "Carol Clark||".
                    string text = line.Trim() == "Label:" ? "" : line.Trim().StartsWith("Label: ") ? line.Trim().Substring(7) : line.Trim();
                    // A header takes its text with no separator, so ViewCell then "Label: Today"
                    // gives "#Today"; a row appends each text and '|', so name, "(2)" and an empty
                    // label give "Bob Baker|(2)|".
                    rows[^1] += rows[^1] == "#" ? text : text + "|";
                }
            }
            return rows;
        }

        [Fact]
        public void ListsCallsNewestFirstByDayWithDirectionCountAndPresence()
        {
            // The Missed call 60 s ago and the Incoming one 120 s ago are today; the OutGoing
            // calls are two days back at noon (Carol) and at 11:00 (3600 s earlier, Bob). That
            // gives five entries: Today, one merged Bob row, the older day's header, then Carol
            // before Bob as the newer.
            using var pbx = new PbxProcess(directory(call("1003", "OutGoing", 0, 2), call("1002", "Missed", 60),
                call("1002", "OutGoing", 3600, 2), call("1002", "Incoming", 120)));
            using var host = recentTab(pbx);
            // Carol sits in the older day group, so once her name shows, the whole list is on
            // screen.
            var list = rows(host.WaitFor("Carol Clark"));
            Assert.Equal(5, list.Count);
            Assert.Equal("#Today", list[0]);
            // Bob's two calls today merge into one row with the count "(2)"; his BUSY presence
            // adds the busy label.
            Assert.Contains("Bob Baker|(2)|", list[1]);
            Assert.Contains("#presenceBusyLabel", list[1]);
            Assert.Contains(IN, list[1]);
            Assert.Equal("#" + DateTime.Today.AddDays(-2).ToShortDateString(), list[2]);
            // Carol has a single call, so her count label is empty, and she is ONLINE, so no busy
            // label shows.
            Assert.Contains("Carol Clark||", list[3]);
            Assert.DoesNotContain("#presenceBusyLabel", list[3]);
            Assert.Contains(OUT, list[3]);
            Assert.Contains("Bob Baker||", list[4]);
        }

        [Fact]
        public void MissedSwitchFiltersToMissedCallsAndBack()
        {
            // All three calls are today, two from Bob and one to Carol, so the unfiltered list has
            // one header and two rows.
            using var pbx = new PbxProcess(directory(call("1002", "Missed", 60), call("1002", "Incoming", 120), call("1003", "OutGoing", 180)));
            using var host = recentTab(pbx);
            host.WaitFor("Carol Clark");
            host.Send("tap Missed");
            var missed = rows(host.Screen());
            // Under Missed only the header and Bob's row remain, and the row counts just his
            // missed call, so no "(2)".
            Assert.Equal(2, missed.Count);
            Assert.Contains("Bob Baker||", missed[1]);
            host.Send("tap All");
            var all = rows(host.Screen());
            // Back on All, Bob's incoming call merges in again.
            Assert.Contains("Bob Baker|(2)|", all[1]);
            Assert.Contains("Carol Clark", all[2]);
        }

        [Fact]
        public void PagesLoadUntilNoDataAndPullRefreshStartsAgain()
        {
            // Twelve incoming calls from 5550101 to 5550112, each a minute older than the one
            // before, so the list needs more than one page.
            using var pbx = new PbxProcess(directory(Enumerable.Range(1, 12).Select(i => call("55501" + i.ToString("00"), "Incoming", i * 60)).ToArray()));
            using var host = recentTab(pbx);
            // chunk 1 is awaited twice below, so after calllogbusy the first request for page 1 is
            // expected to be made again.
            Assert.Equal("ok", pbx.Send("calllogbusy 1001"));
            host.WaitFor("5550110");
            pbx.WaitFor("callLogs 1001 chunk 1");
            host.WaitPrinted("dana929: busyLbl"); // the Busy text's 1.5 s timer has run, so it hides none of the texts below
            host.WaitFor("5550112");
            pbx.WaitFor("callLogs 1001 chunk 1");
            // After the last number a further page comes back empty: the list shows "No data" and
            // the PBX logs chunk 2.
            host.WaitFor("No data");
            pbx.WaitFor("callLogs 1001 chunk 2");
            host.Screen();
            host.Screen();
            host.Send("pull callsLogList");
            // The PBX's WaitFor resumes after its last match (chunk 2), so the next chunk line
            // must be the restart at chunk 0.
            Assert.EndsWith("chunk 0", pbx.WaitFor("callLogs 1001 chunk"));
        }

        [Fact]
        public void RowCallsBackAndTogglesFavourite()
        {
            // One outgoing call to Carol, so before the call-back the list is one header and one
            // row.
            using var pbx = new PbxProcess(directory(call("1003", "OutGoing", 60)));
            using var host = recentTab(pbx);
            host.WaitFor("Carol Clark");
            host.Send("tap favBtn");
            // The favourite button's tap reaches the PBX as a favourite switched on for 1003.
            pbx.WaitFor("FAVORITE 1001 1003 on");
            host.Send("tap " + CALL);
            pbx.WaitFor("1001 -> 1003");
            // The call-back to 1003 joins the logged call, so the list stays at one row now
            // counting "(2)".
            var list = rows(host.WaitFor("(2)"));
            Assert.Equal(2, list.Count);
            Assert.Contains("Carol Clark|(2)|", list[1]);
        }

        [Fact]
        public void CallReceivedInTheAppAppears()
        {
            // An empty call log, so the tab starts on the "No Recent Calls" text.
            using var pbx = new PbxProcess(directory());
            using var host = recentTab(pbx);
            host.WaitFor("No Recent Calls");
            pbx.Send("call 1002 1001");
            host.WaitFor("Bob Baker");
            pbx.Send("hangup 1002");
            // The PBX rings Alice from Bob and then hangs up; the first CallLogCell on screen is
            // the logged call.
            var list = rows(host.WaitFor("CallLogCell"));
            Assert.Equal("#Today", list[0]);
            Assert.Contains("Bob Baker|", list[1]);
            Assert.Contains(IN, list[1]);
            Assert.DoesNotContain("No Recent Calls", host.Screen());
        }
    }
}
