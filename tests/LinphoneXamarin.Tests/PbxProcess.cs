// Test helper: runs the PBX stand-in (stubs/Pbx) as a child process on a free port, with a directory
// file in a fresh temp folder, and talks to it over stdin/stdout.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LinphoneXamarin.Tests
{
    public sealed class PbxProcess : IDisposable
    {
        Process process;
        readonly List<string> lines = new List<string>();
        int cursor;

        /// <param name="directoryJson">The directory file's text; null = the sample stubs/Pbx/directory.json.</param>
        public PbxProcess(string directoryJson = null)
        {
            Folder = Directory.CreateTempSubdirectory("pbx-").FullName;
            string file = Path.Combine(Folder, "directory.json");
            File.WriteAllText(file, directoryJson ?? File.ReadAllText(HostProcess.Stub("Pbx", "directory.json")));
            // The PBX needs its port and the next one (HTTP); another test may take them first, so try again.
            for (int attempt = 1; ; attempt++)
            {
                Port = freePortPair();
                try { start(); return; }
                catch (TimeoutException) when (attempt < 3 && process.HasExited) { lock (lines) { lines.Clear(); cursor = 0; } }
            }
        }

        void start()
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            info.ArgumentList.Add(HostProcess.Stub("Pbx"));
            info.ArgumentList.Add(Port.ToString());
            info.ArgumentList.Add(Path.Combine(Folder, "directory.json"));
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (lines) { if (e.Data != null) lines.Add(e.Data); Monitor.PulseAll(lines); } };
            process.BeginOutputReadLine();
            WaitFor("PBX listening", 30000);
        }

        /// <summary>Stops the PBX and starts it again on the same port and directory file.</summary>
        public void Restart()
        {
            process.Kill(true);
            process.WaitForExit();
            start();
        }

        static int freePortPair()
        {
            while (true)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                var next = new TcpListener(IPAddress.Loopback, port + 1);
                try { next.Start(); next.Stop(); return port; }
                catch (SocketException) { }
                finally { probe.Stop(); }
            }
        }

        public int Port { get; private set; }
        public string Folder { get; }
        public string QrPath(string user) => Path.Combine(Folder, "qr", user + ".pgm");

        /// <summary>Types a command and returns the PBX's answer: "ok" or "error: ...".</summary>
        public string Send(string command)
        {
            int from;
            lock (lines) from = lines.Count;
            process.StandardInput.WriteLine(command);
            return find(l => l == "ok" || l.StartsWith("error:"), 10000, ref from);
        }

        /// <summary>Waits for an output line containing the text, after the last line matched; returns it.</summary>
        public string WaitFor(string text, int timeoutMs = 10000) => find(l => l.Contains(text), timeoutMs, ref cursor);

        string find(Func<string, bool> match, int timeoutMs, ref int from)
        {
            var deadline = DateTime.Now.AddMilliseconds(timeoutMs);
            lock (lines)
                while (true)
                {
                    for (; from < lines.Count; from++)
                        if (match(lines[from])) return lines[from++];
                    var left = deadline - DateTime.Now;
                    if (left <= TimeSpan.Zero || process.HasExited)
                        throw new TimeoutException("PBX output lacks the expected line; output:\n" + string.Join("\n", lines));
                    Monitor.Wait(lines, left);
                }
        }

        public void Dispose()
        {
            try { process.Kill(true); process.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
