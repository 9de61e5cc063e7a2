using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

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
        /// <param name="args">Host arguments: --launch LaunchAction, --link uri</param>
        /// <param name="dataDir">the app's data folder to use (e.g. a kept one); a new temp folder by default</param>
        public HostProcess(IDictionary<string, string> env = null, string[] args = null, string dataDir = null)
        {
            DataDir = dataDir ?? Directory.CreateTempSubdirectory("phone-").FullName;
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(HostDll());
            foreach (string arg in args ?? Array.Empty<string>()) start.ArgumentList.Add(arg);
            start.Environment["XDG_DATA_HOME"] = DataDir;
            start.Environment["XDG_DOWNLOAD_DIR"] = Path.Combine(DataDir, "Downloads");
            foreach (var pair in env ?? new Dictionary<string, string>()) start.Environment[pair.Key] = pair.Value;
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) { lines.CompleteAdding(); return; }
                lock (output) output.AppendLine(e.Data);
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

        static string HostDll()
        {
            var build = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            DirectoryInfo root = build;
            while (root != null && !File.Exists(Path.Combine(root.FullName, "LinphoneXamarin.sln"))) root = root.Parent;
            if (root == null) throw new InvalidOperationException("LinphoneXamarin.sln not found above " + build.FullName);
            return Path.Combine(root.FullName, "stubs", "Host", "bin", build.Parent.Name, build.Name, "Host.dll");
        }
    }
}
