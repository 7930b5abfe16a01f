// Stand-in for the game's server: `dotnet run --project stubs/GameServer [port]` listens on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 13234;
            Server server = new Server(port);
            server.Start();
            Console.WriteLine("[GameServer] listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
