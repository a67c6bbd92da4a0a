// Stand-in for the game's web servers: starts GameServer from the command line.
using System;
using System.Threading;

internal static class Program
{
    public static void Main(string[] args)
    {
        int port = 8090;
        string country = "DE", failing = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port")
                port = int.Parse(args[++i]);
            else if (args[i] == "--country")
                country = args[++i];
            else if (args[i] == "--fail")
                failing = args[++i];
        }

        using (GameServer server = new GameServer(port, country) { Failing = failing })
        {
            server.Start();
            Console.WriteLine("[server] listening on " + server.Url + " (country " + country + "); set GAME_SERVER=" + server.Url.TrimEnd('/'));
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
        }
    }
}
