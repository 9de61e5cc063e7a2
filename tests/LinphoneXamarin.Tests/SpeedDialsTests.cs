// The speed-dial, URL-action and collaboration jobs through the launcher against the PBX
// stand-in, and the grid and editor rules they rest on. The grid page's cells on the 1080x1920
// screen: columns end at x 243, 486, 729, 972 and rows at y 360, 720, 1080, 1440.
using System;
using System.Linq;
using Xunit;

namespace LinphoneXamarin.Tests
{
    /// <summary>
    /// The drag coordinates map to cells by the header's grid, four columns and four rows, so a
    /// position is row * 4 + column.
    /// </summary>
    public class SpeedDialsTests
    {
        /// <summary>
        /// Text of the grid page's add button; tapping it opens an empty editor.
        /// </summary>
        const string Plus = "\uf067";

        /// <summary>
        /// One speed-dial entry of the directory; the Type strings are passed as the tests spell
        /// them, and Number stays empty unless given.
        /// </summary>
        static string dial(int position, string type, string label, string number = "") =>
            $@"{{ ""position"": {position}, ""Type"": ""{type}"", ""Label"": ""{label}"", ""Number"": ""{number}"" }}";

        /// <summary>
        /// 1001 gets the given dials; 1003 has collaboration off and a Url dial; the schedules feed
        /// the Force Schedule picker, and number 2000 answers calls.
        /// </summary>
        static string directory(params string[] dials) => @"{ ""users"": [
            { ""userName"": ""1001"", ""password"": ""pw1"", ""displayName"": ""Ann Able"", ""number"": ""1001"", ""speedDials"": ["
            + string.Join(",", dials) + @"] },
            { ""userName"": ""1002"", ""password"": ""pw2"", ""displayName"": ""Bob Best"", ""number"": ""1002"" },
            { ""userName"": ""1003"", ""password"": ""pw3"", ""displayName"": ""Cy Cole"", ""number"": ""1003"", ""collaborationAllowed"": false,
              ""speedDials"": [" + dial(0, "Url", "Meet") + @"] } ],
            ""schedules"": [""Day"", ""Night""], ""numbers"": [ { ""number"": ""2000"", ""name"": ""Echo"", ""behaviour"": ""answer"" } ] }";

        /// <summary>
        /// Waiting for firstDial on the main page means the dials have loaded before addActionBtn2
        /// opens the grid.
        /// </summary>
        static HostProcess openGrid(PbxProcess pbx, string firstDial)
        {
            var host = HostProcess.LogIn(pbx, "1001");
            host.WaitFor(firstDial);
            host.Send("tap addActionBtn2");
            host.WaitFor("== Quick Actions");
            return host;
        }

        [Fact]
        public void MainRowShowsTheFirstFiveAndAddActionsOpensTheGrid()
        {
            // Six dials D0 to D5: the main row shows through D4 only, and D5 appears on the grid
            // page.
            using var pbx = new PbxProcess(directory(Enumerable.Range(0, 6).Select(i => dial(i, "Rod", "D" + i)).ToArray()));
            using var host = HostProcess.LogIn(pbx, "1001");
            Assert.DoesNotContain("D5", host.WaitFor("Label: D4"));
            host.Send("tap addActionBtn2");
            Assert.Contains("Label: D5", host.WaitFor("== Quick Actions"));
        }

        [Fact]
        public void DragMovesToAnEmptyCellSwapsWithAnotherAndChangesNothingOnItself()
        {
            using var pbx = new PbxProcess(directory(dial(0, "Rod", "A"), dial(1, "Rod", "B")));
            using var host = openGrid(pbx, "Label: B");
            // (100, 400) is column 0 (x below 243) and row 1 (y from 360 to 720), so cell 4, which
            // is empty: A moves from 0 to 4 and B stays at 1.
            host.Send("drag A 100 400");
            pbx.WaitFor("SPEEDDIALS 1001: 1 B, 4 A");
            // (200, 500) is cell 4 again, now A's, so B and A swap places.
            host.Send("drag B 200 500");
            pbx.WaitFor("SPEEDDIALS 1001: 1 A, 4 B");
            // (300, 100) is column 1, row 0, so cell 1, A's own: nothing may reach the PBX, and
            // the 1.5 s wait for SPEEDDIALS must time out.
            host.Send("drag A 300 100");
            host.WaitFor("#editBtn: Edit");
            Assert.Throws<TimeoutException>(() => pbx.WaitFor("SPEEDDIALS", 1500));
        }

        [Fact]
        public void EditorValidatesAddsEditsAndDeletesAfterAsking()
        {
            using var pbx = new PbxProcess(directory());
            using var host = HostProcess.LogIn(pbx, "1001");
            // the editor takes the schedule list when it opens: wait until the info process took it in
            host.WaitPrinted("onInfoProccessFinished");
            host.Send("tap Add Actions");
            host.WaitFor("Start Adding Quick Actions");
            host.Send("tap " + Plus);
            host.Send("tap Save");
            // Saving with no number is refused first.
            host.WaitFor("ErrLbl: Please add Number");
            host.Send("pick typePicker Contact Center");
            host.Send("tap Save");
            // Contact Center is a group type, so it needs a sub type before saving.
            host.WaitFor("ErrLbl: Please select a sub type");
            host.Send("pick typePickerAcc Release Resume With Code");
            // A sub type taking a code relabels the number field "Code".
            host.WaitFor("numberLbl: Code");
            // back to the group after another type: the sub-type still shown is the type
            host.Send("pick typePicker Speed Dial");
            host.WaitFor("numberLbl: Number");
            host.Send("pick typePicker Contact Center");
            host.WaitFor("numberLbl: Code");
            host.Send("pick typePicker Force Schedule");
            // Force Schedule swaps the number entry for a picker of the directory's schedules.
            Assert.DoesNotContain("numberEntry", host.WaitFor("numberLbl: Schedule"));
            host.Send("pick numberPicker Night");
            host.Send("tap Save");
            // The PBX logs the new dial at position 0 with its type and the chosen schedule.
            pbx.WaitFor("SPEEDDIALS 1001: 0 Force Schedule Night");
            // A press rather than a tap opens the dial's menu for Edit.
            host.Send("press Force Schedule Night");
            host.Send("tap Edit");
            host.Send("pick typePicker Speed Dial");
            host.Send("type numberEntry 2000");
            host.Send("type lbl Echo");
            host.Send("tap Save");
            // The edited dial keeps position 0 and now carries the label Echo.
            pbx.WaitFor("SPEEDDIALS 1001: 0 Echo");
            host.Send("press Echo");
            host.Send("tap Edit");
            host.Send("tap Delete");
            host.WaitFor("Do you want to delete this speed dial?");
            host.Send("answer Yes");
            // After Yes the PBX gets an empty list and the main page falls back to its empty
            // prompt.
            pbx.WaitFor("SPEEDDIALS 1001: ");
            host.WaitFor("Start Adding Quick Actions");
        }

        [Fact]
        public void EditorRefusesANewDialWhenTheGridIsFull()
        {
            // Sixteen dials fill all sixteen cells, so a new one has no position to go to.
            using var pbx = new PbxProcess(directory(Enumerable.Range(0, 16).Select(i => dial(i, "Rod", "D" + i)).ToArray()));
            using var host = openGrid(pbx, "Label: D4");
            host.Send("tap " + Plus);
            host.Send("type numberEntry 1002");
            host.Send("tap Save");
            host.WaitFor("ErrLbl: All speed dial positions are taken");
        }

        [Fact]
        public void PressingADialRunsItsActionAndAUrlDialOpensTheUrlActions()
        {
            using var pbx = new PbxProcess(directory(dial(0, "Speedial", "Echo", "2000"), dial(1, "Rod", "Rec"), dial(2, "Url", "Meet"), dial(3, "VM", "Box")));
            using var host = HostProcess.LogIn(pbx, "1001");
            // The PBX answers HTTP on its port plus one; PbxProcess picks a pair with both free.
            string link = $"http://127.0.0.1:{pbx.Port + 1}/";
            host.WaitFor("Label: Meet");
            host.Send("tap Rec");
            // A Rod dial sends a feature request carrying its position, here 1.
            pbx.WaitFor("FEATURE Rod from 1001 position 1");
            host.Send("tap Box");
            host.WaitFor("== Voicemail");
            host.Send("back");
            // Each action is reached afresh by tapping Meet; Copy and Open print different links,
            // join and meeting.
            foreach (var (action, shown) in new[] { ("Copy", "[clipboard] " + link + "join/1001"), ("Share", "[share]"),
                ("Mail", "[mail]"), ("Open", "[browser] " + link + "meeting/1001") })
            {
                host.Send("tap Meet");
                host.WaitFor("#copyLbl");
                host.Send("tap " + action);
                host.WaitPrinted(shown);
            }
            host.Send("tap Echo");
            // The Speedial dial calls its number 2000, which the directory sets to answer.
            pbx.WaitFor("1001 -> 2000");
            host.WaitFor("== MainPage");
            // with the PBX's web service gone, Open opens the link itself
            host.WaitFor("#Terminate");
            host.Send("tap Terminate");
            host.WaitFor("Label: Meet");
            host.Send("tap Meet");
            host.WaitFor("#copyLbl");
            // With the PBX gone, its web service no longer answers, and Open falls back to the
            // join link.
            pbx.Dispose();
            host.Send("tap Open");
            host.WaitPrinted("[browser] " + link + "join/1001");
        }

        [Fact]
        public void FeatureButtonStatusFromThePbxRecoloursTheDial()
        {
            using var pbx = new PbxProcess(directory(dial(0, "Acc_GroupLog", "Sales", "300")));
            using var host = HostProcess.LogIn(pbx, "1001");
            host.WaitFor("Label: Sales");
            // The PBX pushes a status for 1001's position 0, and the Sales dial's status label
            // shows it.
            pbx.Send("feature 1001 0 Busy");
            host.WaitFor("statusLbl: Busy");
        }

        [Fact]
        public void InACallOffersAreAnsweredAndCollaborationStarts()
        {
            using var pbx = new PbxProcess(directory());
            using var host = HostProcess.LogIn(pbx, "1001");
            pbx.Send("call 1002 1001");
            host.WaitFor("#Answer");
            host.Send("tap Answer");
            // Once the call is answered, the collaboration button appears.
            host.WaitFor("#collaboration");
            pbx.Send("collab 1002 1001");
            host.WaitFor("!! Collaboration | Bob Best invites you to collaborate");
            host.Send("answer No");
            // Answering No to Bob's invitation reaches the PBX as a rejection by 1001.
            pbx.WaitFor("COLLAB REJECTED by 1001");
            host.Send("tap collaboration");
            host.WaitPrinted($"[browser] http://127.0.0.1:{pbx.Port + 1}/join/1001");
            // Tapping collaboration opens the join link in the browser and also shows that Bob
            // cannot collaborate.
            host.WaitFor("infoLbl: Bob Best cannot collaborate");
        }

        [Fact]
        public void UrlDialShowsTheAlertWhenCollaborationIsNotAllowed()
        {
            using var pbx = new PbxProcess(directory());
            // 1003 has collaborationAllowed false, so tapping its Url dial brings up the alert
            // instead of the URL actions.
            using var host = HostProcess.LogIn(pbx, "1003");
            host.WaitFor("Label: Meet");
            host.Send("tap Meet");
            host.WaitFor("Please consult with system administrator");
        }
    }
}
