// Stand-in for the game's server: `dotnet run --project stubs/GameServer [port] [config folder]` listens on
// 127.0.0.1; the config sync offers the tables (*.json) of the config folder, if one is given.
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
            if (args.Length > 1) server.configFolder = System.IO.Path.GetFullPath(args[1]);
            server.Start();
            Console.WriteLine("[GameServer] listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
