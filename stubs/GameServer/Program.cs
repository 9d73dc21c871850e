// Stand-in for the game server: serves the JSON-RPC calls of the client from data/*.json until killed.
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        using (StandInServer server = StandInServer.Start(args.Length > 0 ? args[0] : null))
        {
            Console.WriteLine("Game server stand-in on http://127.0.0.1:{0}/ data: {1}", server.Port, string.Join(", ", server.DataDirs));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
