/*
 * Stand-in for the database server (Caché/IRIS-style) and its web server, which cannot be had here.
 * Start: mono LegacyServer.exe --port N --data DIR [--web-port M]
 *   N: routine calls over TCP (RoutineServer.cs), M (default N+1): SOAP and file downloads over
 *   HTTP (WebServer.cs), both on 127.0.0.1 only; DIR: the JSON state (State.cs), created when empty.
 * Runs until the process is ended.
 */
namespace LegacyServer
{
    using System;
    using System.Globalization;
    using System.Threading;

    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 0;
            int webPort = 0;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                        break;
                    case "--web-port":
                        webPort = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                        break;
                    case "--data":
                        data = args[i + 1];
                        break;
                }
            }

            if (port <= 0 || data == null)
            {
                Console.Error.WriteLine("usage: LegacyServer.exe --port N --data DIR [--web-port M]");
                return 2;
            }

            if (webPort <= 0)
            {
                webPort = port + 1;
            }

            var store = new Store(data);
            var routines = new RoutineServer(store, port, webPort);
            routines.Start();
            new WebServer(store, routines, webPort).Start();
            Console.WriteLine("LegacyServer: routines on 127.0.0.1:{0}, http://127.0.0.1:{1}/, data {2}", port, webPort, data);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
