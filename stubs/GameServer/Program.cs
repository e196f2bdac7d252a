// Stand-in for the game's server: a console program that speaks the client's protocol on
// 127.0.0.1. The first argument names the port (default 51112; 0 takes a free one).
using System;
using System.Threading;

namespace GameServer {
    static class Program {
        static void Main(string[] args) {
            var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 51112);
            server.Start();
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
