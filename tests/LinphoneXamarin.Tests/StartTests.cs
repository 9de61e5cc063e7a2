// The start on the phone stand-in: the Host launches MainActivity as Android would.
using System.IO;
using LinphoneXamarin.Entities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LinphoneXamarin.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Parses the settings JSON the app keeps as my_settings in its data folder.
        /// </summary>
        static JObject settings(string data) => JObject.Parse(File.ReadAllText(Path.Combine(data, "my_settings")));

        [Fact]
        public void AFirstStartShowsTheLoginPageAndSavesTheDefaultSettings()
        {
            using var host = new HostProcess();
            Assert.Contains("Scan QR code", host.WaitFor("== Login"));
            // On a fresh data folder the defaults are already written at start: English and the
            // Wi-Fi alert on.
            JObject saved = settings(host.DataDir);
            Assert.Equal((int)Language.ENGLISH, (int)saved["lang"]);
            Assert.True((bool)saved["showWIFIAlert"]);
        }

        [Fact]
        public void SettingsSurviveARestartButNotANewVersion()
        {
            string data;
            // KeepData leaves the folder after dispose, so the later starts reuse the same
            // settings.
            using (var first = new HostProcess { KeepData = true })
            {
                first.WaitFor("== Login");
                data = first.DataDir;
            }
            string file = Path.Combine(data, "my_settings");
            // The flag is set to false on disk between runs; a plain restart must keep it.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"showWIFIAlert\":true", "\"showWIFIAlert\":false"));
            using (var second = new HostProcess(dataDir: data) { KeepData = true })
                second.WaitFor("== Login");
            Assert.False((bool)settings(data)["showWIFIAlert"]);

            string seen = Path.Combine(data, "version_tracking.json");
            // The tracking file claims only an older version was seen, so the next start counts as
            // an update and writes the default settings again, turning the flag back on.
            File.WriteAllText(seen, "{\"versions\":[\"0.9.0.0\"],\"builds\":[\"0.9.0.0\"]}");
            using var updated = new HostProcess(dataDir: data);
            updated.WaitFor("== Login");
            Assert.True((bool)settings(data)["showWIFIAlert"]);
        }
    }
}
