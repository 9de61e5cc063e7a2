// Stand-in for the company PBX: `Pbx <port> <directory.json>` listens on 127.0.0.1:<port> for the
// engine stand-in (stubs/Linphone) and takes typed commands on stdin (`help` lists them).
using System;

namespace Pbx
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = 0;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Pbx <port> <directory.json>");
                Environment.Exit(2);
            }
            new PbxServer(port, args[1]).Run();
        }
    }
}
