// Stand-in server, command line: dotnet run --project stubs/Server -- PORT [--update 1|2]
// [--resources [FOLDER]] [--data FOLDER]. Runs until Ctrl+C.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: Server PORT [--update 1|2] [--resources [FOLDER]] [--data FOLDER]");
                return 2;
            }
            var options = new ServerOptions();
            for (int i = 1; i < args.Length; i++)
            {
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("--");
                switch (args[i])
                {
                    case "--update": options.UpdateState = int.Parse(args[++i]); break;
                    case "--data": options.ResourcesFolder = args[++i]; break;
                    case "--resources": options.UpdateFolder = hasValue ? args[++i] : ""; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            ServerStandIn server = ServerStandIn.Start(port, options);
            Console.WriteLine("server stand-in: app center at " + server.BaseUrl + "app/");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
