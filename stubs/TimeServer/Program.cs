// Stands in for the game's time server process: TimeServer <port> [adState].
using System;
using System.Threading;

namespace TimeServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = int.Parse(args[0]);
            var adState = args.Length > 1 ? int.Parse(args[1]) : 0;
            var server = new Server(port, adState);
            server.Start();
            Console.WriteLine($"TimeServer listening on {server.Url}, ad state {adState}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
