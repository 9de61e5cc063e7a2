// Logging in and staying registered, driven as a person would: the PBX stand-in on a directory the
// test writes, the app on the phone stand-in, the provisioning QR in front of its camera.
using System.Collections.Generic;
using System.IO;
using System.Text;
using LinphoneXamarin.Entities;
using LinphoneXamarin.EsfUtil;
using Xunit;

namespace LinphoneXamarin.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// The directory has one user, 1001, and one number, 2000, that answers by itself.
        /// </summary>
        const string Directory = @"{ ""users"": [ { ""userName"": ""1001"", ""password"": ""pw1001"", ""displayName"": ""Ann Able"", ""number"": ""1001"" } ],
            ""numbers"": [ { ""number"": ""2000"", ""name"": ""Echo"", ""behaviour"": ""answer"" } ] }";

        /// <summary>A QR image (ASCII PGM) of the text, in the PBX's folder.</summary>
        static string qr(PbxProcess pbx, string text)
        {
            // Each QR module becomes a 4 by 4 block of pixels. The image is ASCII PGM, where 0 is
            // black and 255 is white, so a 25-module matrix gives a 100 by 100 image.
            var m = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 0, 0);
            var pgm = new StringBuilder($"P2\n{m.Width * 4} {m.Height * 4}\n255\n");
            // The loop's increment adds the line end after each row.
            for (int y = 0; y < m.Height * 4; y++, pgm.Append('\n'))
                for (int x = 0; x < m.Width * 4; x++)
                    pgm.Append(m[x / 4, y / 4] ? "0 " : "255 ");
            string path = Path.Combine(pbx.Folder, "test-qr.pgm");
            File.WriteAllText(path, pgm.ToString());
            return path;
        }

        /// <summary>
        /// These login details point at the PBX's own port. Index 0 picks the only address.
        /// </summary>
        static string tr87(PbxProcess pbx, string password) =>
            @"{""userName"":""1001"",""password"":""" + password + @""",""sipAdresses"":[{""ip"":""127.0.0.1"",""port"":" + pbx.Port + @"}],""favoriteSipAdressIndex"":0}";

        [Fact]
        public void LogInByQrSavesBothAccountsAndTheNextStartGoesStraightIn()
        {
            using var pbx = new PbxProcess(Directory);
            string data;
            using (var host = HostProcess.LogIn(pbx, "1001"))
            {
                host.KeepData = true;
                data = host.DataDir;
            }
            // Both account files must be in the kept data folder, and the second one must hold the
            // password.
            Assert.True(File.Exists(Path.Combine(data, "LoginCardentialTr87.txt")));
            Assert.Contains("pw1001", File.ReadAllText(Path.Combine(data, "LoginCardentialFenleren.txt")));
            pbx.WaitFor("INFO loginInfo from 1001");
            // A second start on the same data folder must reach the main screen without the Login
            // page and register again.
            using var again = new HostProcess(dataDir: data);
            again.WaitFor("CallListView");
            Assert.DoesNotContain("== Login", again.Screen());
            pbx.WaitFor("REGISTER 1001 ok");
        }

        [Fact]
        public void BadQrIsRefusedOnTheScanner()
        {
            using var pbx = new PbxProcess(Directory);
            // Text that is not login details is refused, and the scanner page stays.
            using var host = HostProcess.Scan(qr(pbx, "hello"));
            string screen = host.WaitFor("The barcode is not valid!");
            Assert.Contains("Scan the QR code", screen);
        }

        [Fact]
        public void WrongPasswordGivesInvalidCardentials()
        {
            using var pbx = new PbxProcess(Directory);
            using var host = HostProcess.Scan(qr(pbx, tr87(pbx, "wrong")));
            // A wrong password is refused by the PBX as Forbidden and shown as InvalidCardentials.
            host.WaitFor("Login failed: InvalidCardentials");
            pbx.WaitFor("REGISTER 1001 failed (Forbidden)");
        }

        [Fact]
        public void TelLinkBeforeLoginIsDialledAfterIt()
        {
            using var pbx = new PbxProcess(Directory);
            using var host = new HostProcess(new Dictionary<string, string> { ["PHONE_CAMERA"] = pbx.QrPath("1001") });
            host.WaitFor("== Login");
            // A tel link opened before login is kept, and after the scan the app asks to dial it.
            host.Send("link tel:2000");
            host.Send("tap Scan QR code");
            host.WaitFor("Call 2000?");
            host.Send("answer yes");
            pbx.WaitFor("1001 -> 2000");
        }

        [Fact]
        public void SignUpLinkLogsInWithThatName()
        {
            using var pbx = new PbxProcess(Directory);
            // The Host is given the HTTP address one port above the PBX's port. The link's last
            // segment, 1001, shows in the PBX's HTTP log with status 200.
            using var host = new HostProcess(new Dictionary<string, string> { ["PBX_HTTP_URL"] = "http://127.0.0.1:" + (pbx.Port + 1) });
            host.WaitFor("== Login");
            host.Send("link https://signup.pbxhost.example/atouch-auto-register/1001");
            host.WaitFor("CallListView");
            pbx.WaitFor("http /atouch-auto-register/1001 200");
        }

        [Fact]
        public void WifiAlertDontShowIsSaved()
        {
            using var pbx = new PbxProcess(Directory);
            using var host = HostProcess.LogIn(pbx, "1001", new Dictionary<string, string> { ["PHONE_NETWORK"] = "cellular" });
            host.WaitFor("You are not connected to Wi-Fi");
            host.Send("answer Don't show again");
            // The pause gives the app time to write my_settings before the file is read.
            host.Send("wait 300");
            Assert.Contains("\"showWIFIAlert\":false", File.ReadAllText(Path.Combine(host.DataDir, "my_settings")));
        }

        [Fact]
        public void LostRegistrationShowsConnectingAndRegistersAgain()
        {
            using var pbx = new PbxProcess(Directory);
            using var host = HostProcess.LogIn(pbx, "1001");
            pbx.WaitFor("SUBSCRIBE tr87 from 1001 ok");
            pbx.Send("refuse 1001");
            // Refusing first makes the retries after the drop fail until "allow".
            pbx.Send("drop 1001");
            // "Connecting..." for the lost registration; "Trying to connect..." when the refused retry is reported before the bar is drawn.
            Assert.Matches(@"#infoLabel: (Connecting|Trying to connect)\.\.\.", host.WaitFor("#baseFrame"));
            pbx.Send("allow 1001");
            pbx.WaitFor("REGISTER 1001 ok", 20000);
            pbx.WaitFor("SUBSCRIBE tr87 from 1001 ok");
        }

        [Fact]
        public void PbxRestartRegistersAndSubscribesAgain()
        {
            using var pbx = new PbxProcess(Directory);
            using var host = HostProcess.LogIn(pbx, "1001");
            pbx.WaitFor("SUBSCRIBE tr87 from 1001 ok");
            // After a PBX restart, registration and subscription must both come back within 30
            // seconds.
            pbx.Restart();
            pbx.WaitFor("REGISTER 1001 ok", 30000);
            pbx.WaitFor("SUBSCRIBE tr87 from 1001 ok", 30000);
        }

        [Fact]
        public void LoginDetailsNeedAnAccountAndTheFavouriteAddress()
        {
            var helper = new AppLinkHelper();
            // A local function builds fresh details on each call, address list included. Each
            // variant below therefore breaks exactly one field: empty password, index 1 past a
            // one-address list, port 0.
            LoginInfo details() => new LoginInfo { userName = "1001", password = "pw", favoriteSipAdressIndex = 0,
                sipAdresses = new List<SipAdress> { new SipAdress { ip = "127.0.0.1", port = 5070 } } };
            Assert.True(helper.isValid(details()));
            var noPassword = details(); noPassword.password = "";
            var noFavourite = details(); noFavourite.favoriteSipAdressIndex = 1;
            var noPort = details(); noPort.sipAdresses[0].port = 0;
            // Each of the three broken variants and null must be refused.
            Assert.False(helper.isValid(noPassword) || helper.isValid(noFavourite) || helper.isValid(noPort) || helper.isValid(null));
        }
    }
}
