// Stand-in for the app's backend server (accounts, authentication and regional APIs): starts it on this machine.
// Usage: dotnet run --project stubs/BackendServer -- --port N [--data DIR]
using System;
using System.Threading;

namespace BackendServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string dataFolder = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") dataFolder = args[++i];
            }

            using (var server = new Server(dataFolder))
            {
                server.Start(port);
                Console.WriteLine("Backend server stand-in listening on {0} (Ctrl+C stops it)", server.BaseUrl);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
