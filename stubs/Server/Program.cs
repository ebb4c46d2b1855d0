// Stand-in for the game's server: the console entry. The port comes from the first argument,
// else from server.json next to the program; it prints each request and runs until killed.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerSettings settings = ServerSettings.Load(Path.Combine(AppContext.BaseDirectory, "server.json"));
            if (args.Length > 0)
            {
                if (!int.TryParse(args[0], out int port) || port < 0 || port > 65535)
                {
                    Console.Error.WriteLine($"usage: Server [port]  (bad port '{args[0]}')");
                    Environment.Exit(2);
                }
                settings.Port = port;
            }
            GameServer server = new GameServer(settings);
            int bound = server.Start();
            Console.WriteLine($"game server stand-in listening on loopback port {bound}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
