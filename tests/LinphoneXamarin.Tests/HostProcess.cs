using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace LinphoneXamarin.Tests
{
    /// <summary>
    /// The app on the phone stand-in (stubs/Host) as a child process with its own data folder
    /// (XDG_DATA_HOME, and a Downloads folder in it). Commands go to its standard input; each is answered
    /// by a line "ok" or "error: ...".
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        readonly Process process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly StringBuilder output = new StringBuilder();
        readonly StringBuilder errors = new StringBuilder();

        public string DataDir { get; }
        public bool KeepData { get; set; }

        /// <summary>Everything the Host printed so far.</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        /// <param name="env">extra environment variables (PHONE_CAMERA, PHONE_NETWORK, ...)</param>
        /// <param name="dataDir">the app's data folder to use (e.g. a kept one); a new temp folder by default</param>
        public HostProcess(IDictionary<string, string> env = null, string dataDir = null)
        {
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("phone-").FullName;
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Stub("Host"));
            start.Environment["XDG_DATA_HOME"] = DataDir;
            start.Environment["XDG_DOWNLOAD_DIR"] = Path.Combine(DataDir, "Downloads");
            foreach (var pair in env ?? new Dictionary<string, string>()) start.Environment[pair.Key] = pair.Value;
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) { lines.CompleteAdding(); return; }
                lock (output) { output.AppendLine(e.Data); Monitor.PulseAll(output); }
                lines.Add(e.Data);
            };
            process.ErrorDataReceived += (sender, e) => { lock (errors) errors.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Sends a command and returns the lines printed up to its "ok"; throws on "error: ...".</summary>
        public List<string> Send(string command, int timeoutMs = 30000)
        {
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            var result = new List<string>();
            var clock = Stopwatch.StartNew();
            while (true)
            {
                int left = Math.Max(0, timeoutMs - (int)clock.ElapsedMilliseconds);
                if (!lines.TryTake(out string line, left))
                    throw new TimeoutException((lines.IsCompleted ? "the Host ended" : "no answer") + " to '" + command + "'\n" + Tail());
                if (line == "ok") return result;
                if (line.StartsWith("error: ")) throw new InvalidOperationException(command + ": " + line);
                result.Add(line);
            }
        }

        /// <summary>The shown page as text ("== title" ... "== end" with any lines the app printed meanwhile).</summary>
        public string Screen() => string.Join("\n", Send("show"));

        /// <summary>Shows the screen until it contains the text; returns that screen.</summary>
        public string WaitFor(string text, int timeoutMs = 20000)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                string screen = Screen();
                if (screen.Contains(text)) return screen;
                if (clock.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("'" + text + "' did not show in " + timeoutMs + " ms; screen:\n" + screen + "\n" + Tail());
                Send("wait 200");
            }
        }

        /// <summary>Waits until the Host has printed the text (the app's own lines and the phone's: mail, browser, ...).</summary>
        public void WaitPrinted(string text, int timeoutMs = 20000)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            int from = 0;
            lock (output)
                while (!output.ToString(from, output.Length - from).Contains(text))
                {
                    from = Math.Max(0, output.Length - text.Length);
                    TimeSpan left = deadline - DateTime.Now;
                    if (left <= TimeSpan.Zero) throw new TimeoutException("'" + text + "' was not printed in " + timeoutMs + " ms\n" + Tail());
                    Monitor.Wait(output, left);
                }
        }

        /// <summary>Starts the app with the image in front of the phone's camera and taps the Login page's scan button.</summary>
        public static HostProcess Scan(string qrImage, IDictionary<string, string> env = null, string dataDir = null)
        {
            var host = new HostProcess(new Dictionary<string, string>(env ?? new Dictionary<string, string>()) { ["PHONE_CAMERA"] = qrImage }, dataDir);
            host.WaitFor("scanBtn");
            host.Send("tap scanBtn");
            return host;
        }

        /// <summary>Logs the user in by the provisioning QR the PBX wrote; returns when the main screen shows.</summary>
        public static HostProcess LogIn(PbxProcess pbx, string user, IDictionary<string, string> env = null, string dataDir = null)
        {
            HostProcess host = Scan(pbx.QrPath(user), env, dataDir);
            host.WaitFor("CallListView");
            return host;
        }

        string Tail()
        {
            string text = Output + "\nstderr:\n" + errors;
            return text.Length > 4000 ? text.Substring(text.Length - 4000) : text;
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited) Send("quit", 5000);
            }
            catch (Exception) { }
            if (!process.WaitForExit(5000)) process.Kill(true);
            process.Dispose();
            if (!KeepData) Directory.Delete(DataDir, true);
        }

        /// <summary>A file of the stub project (stubs/project/file); by default its program, built as the tests are.</summary>
        internal static string Stub(string project, string file = null)
        {
            var build = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = build;
            while (root != null && !File.Exists(Path.Combine(root.FullName, "LinphoneXamarin.sln"))) root = root.Parent;
            if (root == null) throw new InvalidOperationException("LinphoneXamarin.sln not found above " + build.FullName);
            return Path.Combine(root.FullName, "stubs", project, file ?? Path.Combine("bin", build.Parent.Name, build.Name, project + ".dll"));
        }
    }
}
