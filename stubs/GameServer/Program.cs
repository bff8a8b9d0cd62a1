// Stands in for the game's login and game servers: starts Server on 127.0.0.1 at the port given
// on the command line (5821 by default) and serves until the process is stopped.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5821;
            Server server = new Server(port);
            server.OnRequest = (msgID, body) => { Console.WriteLine("request " + msgID); return null; };
            server.Start();
            Console.WriteLine("game server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
