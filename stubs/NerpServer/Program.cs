// Stand-in for the enterprise management server the client talks to. The real server is not part of
// this project and is not rebuilt here. This plain stand-in accepts any user, keeps an event stream
// open and answers every login WITHOUT a licence, so the client refuses it; it answers nothing
// else. See StandInServer.cs.
//
// Usage: dotnet run --project stubs/NerpServer -- PORT   (listens on http://127.0.0.1:PORT/)
using System;
using System.Threading;

namespace NerpServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port) || port < 1 || port > 65535)
            {
                Console.Error.WriteLine("Usage: NerpServer PORT");
                return 2;
            }

            using (ManualResetEventSlim stopped = new ManualResetEventSlim())
            using (StandInServer server = StandInServer.Start(port))
            {
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stopped.Set();
                };
                Console.WriteLine($"NerpServer stand-in listening on http://127.0.0.1:{port}/ (Ctrl+C stops it).");
                stopped.Wait();
            }
            return 0;
        }
    }
}
