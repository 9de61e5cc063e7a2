// The main screen and contacts: the app on the Host, logged in by QR against the PBX stand-in.
using System.Collections.Generic;
using System.IO;
using LinphoneXamarin.Entities;
using LinphoneXamarin.Services;
using Xunit;
using static LinphoneXamarin.Util.MySendRequestHelper;

namespace LinphoneXamarin.Tests
{
    public class ContactsTests
    {
        /// <summary>
        /// This base64 text is user 1001's photo in the directory. Once loaded, the app shows it as
        /// "CircleImage: (image)".
        /// </summary>
        const string Photo = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGM4ERAARwzEcQBQ0haBq47HLAAAAABJRU5ErkJggg==";

        /// <summary>
        /// The favourites of 1001 default to 1002 and the group 2002. Bob has the extra alias
        /// 5551002 and BUSY presence. Carol has a department, an email and a MEETING presence. 1001
        /// has one incoming call log from 1003.
        /// </summary>
        static string directory(string aliceFavorites = "\"1002\", \"2002\"") => @"{ ""users"": [
  { ""userName"": ""1001"", ""password"": ""a1"", ""displayName"": ""Alice Archer"", ""number"": ""1001"", ""presence"": ""ONLINE"",
    ""favorites"": [" + aliceFavorites + @"], ""imageSignature"": 7, ""photo"": """ + Photo + @""",
    ""callLogs"": [ { ""peer"": ""1003"", ""direction"": ""Incoming"", ""time"": 1765600000 } ] },
  { ""userName"": ""1002"", ""password"": ""b2"", ""displayName"": ""Bob Baker"", ""number"": ""1002"", ""aliases"": [""5551002""],
    ""presence"": ""BUSY"", ""favorites"": [""1001""] },
  { ""userName"": ""1003"", ""password"": ""c3"", ""displayName"": ""Carol Clark"", ""number"": ""1003"", ""presence"": ""MEETING"",
    ""department"": ""Support"", ""email"": ""carol@example.com"" } ],
  ""numbers"": [ { ""number"": ""2002"", ""name"": ""Reception"", ""behaviour"": ""ring"", ""group"": true } ] }";

        static HostProcess login(PbxProcess pbx, string user)
        {
            // Every login writes the same two-entry address book into the PBX's folder and passes
            // its path in PHONE_CONTACTS. A Host therefore always starts with Dana's and Eli's
            // numbers.
            string book = Path.Combine(pbx.Folder, "contacts.json");
            File.WriteAllText(book, @"[ { ""id"": ""1"", ""displayName"": ""Dana Doctor"", ""numbers"": [""+1 555-0199""] },
                { ""id"": ""2"", ""displayName"": ""Eli Electric"", ""numbers"": [""0541234567""] } ]");
            var host = HostProcess.LogIn(pbx, user, new Dictionary<string, string> { ["PHONE_CONTACTS"] = book });
            pbx.WaitFor("SUBSCRIBE tr87 from " + user);
            return host;
        }

        [Fact]
        public void AfterLoginTheTopBarShowsMeAndTheAddressBookIsUploadedAfterTheImages()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            string screen = host.WaitFor("CircleImage: (image)");
            Assert.Contains("== Alice Archer", screen);
            Assert.Contains("Label: Online", screen);
            // The PBX must log the images request, and then an upload that adds both address-book
            // entries and keeps both.
            pbx.WaitFor("INFO getImages from 1001");
            pbx.WaitFor("EXTERNAL CONTACTS 1001: 2 uploaded, 0 deleted, 2 kept: Dana Doctor, Eli Electric");
        }

        [Fact]
        public void EmptyFavouritesLeadToSearchTheStarTogglesOnThePbxAndPullRefreshes()
        {
            using var pbx = new PbxProcess(directory());
            // User 1003 has no favourites, so the page prompts to add some.
            using var host = login(pbx, "1003");
            host.WaitFor("Start Adding to Favorites");
            host.Send("tap Add To Favorite");
            host.Send("type searchEntry bob");
            host.WaitFor("nameLbl: Bob Baker");
            host.Send("tap ★");
            // The star sends the favourite change to the PBX as "on" for 1003 and 1002.
            pbx.WaitFor("FAVORITE 1003 1002 on");
            host.Send("back");
            host.WaitFor("nameLbl: Bob Baker");
            // Pulling the favourites list makes the app request the presence list again.
            host.Send("pull favList");
            pbx.WaitFor("INFO getPresenceList from 1003");
            host.Send("tap ★");
            // A second tap on the star turns the favourite off, and the empty prompt returns.
            pbx.WaitFor("FAVORITE 1003 1002 off");
            host.WaitFor("Start Adding to Favorites");
        }

        [Fact]
        public void AGroupFavouriteIsToggledByItsAlias()
        {
            using var pbx = new PbxProcess(directory("\"2002\""));
            using var host = login(pbx, "1001");
            host.WaitFor("nameLbl: Reception");
            host.Send("tap ★");
            // A group favourite is removed by its number 2002.
            pbx.WaitFor("FAVORITE 1001 2002 off");
            host.WaitFor("Start Adding to Favorites");
        }

        [Fact]
        public void MyPresenceChoiceGoesToThePbxAndOthersPresenceShowsInFavourites()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            // 1002's BUSY presence from the directory shows as Busy in the favourites.
            host.WaitFor("presenceLbl: Busy");
            host.Send("tap Online");
            host.Send("answer Do Not Disturb");
            // The chosen presence is sent to the PBX as DND, and the top bar then shows its label.
            pbx.WaitFor("PRESENCE 1001 DND");
            host.WaitFor("Label: Do Not Disturb");
            // The PBX command answers "ok" and pushes 1002's new presence, which the favourites
            // show as Offline.
            Assert.Equal("ok", pbx.Send("presence 1002 OFFLINE"));
            host.WaitFor("presenceLbl: Offline");
        }

        [Fact]
        public void SearchListsDirectoryAndAddressBookMatchesAndActsOnThem()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            host.Send("tap dialTab");
            // Typing letters into inumber also searches the directory, so "car" lists Carol.
            host.Send("type inumber car");
            host.WaitFor("nameLbl: Carol Clark");
            host.Send("tap Carol Clark");
            host.Send("answer Contact Info");
            host.WaitFor("carol@example.com");
            host.Send("back");
            host.Send("tap Search");
            host.Send("type searchEntry 555");
            // "555" matches Bob through his alias 5551002 and Dana through her address-book
            // number, both on one screen.
            Assert.Contains("nameLbl: Bob Baker", host.WaitFor("nameLbl: Dana Doctor"));
            // An empty search must list no contact cells at all.
            host.Send("type searchEntry ");
            Assert.DoesNotContain("ContactCell", host.Screen());
            host.Send("type searchEntry eli");
            host.WaitFor("nameLbl: Eli Electric");
            host.Send("tap Eli Electric");
            // This action on an address-book contact opens a page titled with the name and its
            // number.
            host.Send("answer WhatsApp");
            host.WaitFor("== Eli Electric(0541234567)");
            host.Send("back");
            host.Send("tap Keypad");
            // Digits typed on the Keypad page also list the matching contact.
            foreach (char digit in "1003")
                host.Send("tap " + digit);
            host.WaitFor("nameLbl: Carol Clark");
        }

        [Fact]
        public void ContactDetailsFromRecentsShowTheContactAndItsCalls()
        {
            using var pbx = new PbxProcess(directory());
            using var host = login(pbx, "1001");
            host.Send("tap recentTab");
            // Carol shows in recents only through 1001's call log entry in the directory.
            host.WaitFor("Carol Clark");
            host.Send("tap Carol Clark");
            string screen = host.WaitFor("== Carol Clark");
            // The details page joins directory data (presence, department, email, number) with the
            // call's direction.
            foreach (string shown in new[] { "In a Meeting", "departmentLbl: Support", "carol@example.com", "Label: 1003", "Label: Incoming" })
                Assert.Contains(shown, screen);
        }

        [Fact]
        public void ContactsSavedInTheBackgroundShowAtTheNextStartBeforeThePbxAnswers()
        {
            string data;
            using (var pbx = new PbxProcess(directory()))
            using (var host = login(pbx, "1001"))
            {
                host.WaitFor("CircleImage: (image)");
                // The Host is put to sleep before it is stopped, and KeepData stops Dispose from
                // deleting its data folder.
                host.Send("sleep");
                host.KeepData = true;
                data = host.DataDir;
            }
            // The PBX was disposed with the block, so the favourites, name and photo on this
            // screen can only come from the kept data.
            using var again = new HostProcess(dataDir: data);
            string screen = again.WaitFor("nameLbl: Bob Baker");
            Assert.Contains("== Alice Archer", screen);
            Assert.Contains("CircleImage: (image)", screen);
        }

        [Fact]
        public void AContactIsFoundByAnyAliasAndDirectoryContactsWinOverTheAddressBook()
        {
            var ext = new List<ExtNumber> { new ExtNumber { number = "+1 555-0102", type = "mobile" } };
            // Bob is a directory contact with the alias 5551002 and the same external number as
            // the address-book entry below.
            var bob = new Contact(null, "1002", "Bob", "", new List<string> { "5551002" }, ext, 0, ContactType.Fenleren, Presence.ONLINE);
            var book = new Contact(null, "+1 555 0102", "Bob at home", "", null, ext, 0, ContactType.PhoneBook, Presence.NONE);
            var group = new Contact(null, "2002", "Reception", "", null, null, 0, ContactType.Group, Presence.NONE);
            var service = ContactService.Instance;
            // This replaces the singleton's contact list. The address-book contact comes first, so
            // a match on Bob shows directory contacts are preferred.
            service.allContacts = new List<Contact> { book, bob, group };
            Assert.Same(bob, service.getContactByAlias("1002"));
            Assert.Same(bob, service.getContactByAlias("5551002"));
            // A differently formatted external number still finds Bob, not the address-book entry
            // listed first.
            Assert.Same(bob, service.getContactByAlias("+1 (555) 0102"));
            Assert.Same(group, service.getContactByAlias("2002"));
            // A number matching no contact gives null.
            Assert.Null(service.getContactByAlias("999"));
        }
    }
}
