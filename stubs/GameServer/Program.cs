// Stand-in for the game's servers, which are not part of this repository: one process on 127.0.0.1
// that plays the logic server (the HttpProto envelope over Uxp, and single messages over HTTP POST
// for HttpWWW) and the PvP map server (bare messages over Uxp, a room run by the game's own
// IFEBattle in server mode). It answers each request from what the request says and keeps its
// accounts, players and archives in memory. Start: dotnet GameServer.dll [port]; the port defaults
// to the one in StreamingAssets/GamePath.xml (debug url).
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Util;

namespace GameServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            new Util.Logger(null, LogLevel.Info | LogLevel.Warn | LogLevel.Error | LogLevel.Fatal);
            GamePath.Parse(new XMLParser().Parse(Encoding.UTF8.GetString(GamePath.StreamingAssetsReadSync("GamePath.xml"))).SelectSingleNode("application"));
            GameManager.LoadData();

            int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(GamePath.debug.logicURL.Split(':')[1]);
            var server = new Server(port);
            Console.WriteLine("game server on 127.0.0.1:" + port);

            var clock = Stopwatch.StartNew();
            while (true)
            {
                server.Update(clock.ElapsedMilliseconds);
                Thread.Sleep(5);
            }
        }
    }
}
