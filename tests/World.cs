using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EvlaLio.Games.YLGY;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One world a test, built as the Player builds it, on a device of its own (log and save in a fresh folder), with
    /// the time server stand-in on this machine.
    /// </summary>
    public static class World
    {
        public static readonly TimeServer.Server Clock;
        static string s_dir;

        static World()
        {
            Clock = new TimeServer.Server(FreePort(), 0);
            Clock.Start();
            Environment.SetEnvironmentVariable("TIME_SERVER_URL", Clock.Url + "index.php/app/user/getNcdConf");
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static GameManager gm => GameManager.instance;
        public static MilkTeaShopProxy shop => GameManager.instance.proxy.shop;

        /// <summary>A first launch on a new device; signedIn: the player signed in on an earlier launch.</summary>
        public static GameManager Start(bool signedIn = true)
        {
            Clock.AdState = 0;
            s_dir = Directory.CreateTempSubdirectory("game").FullName;
            var game = Launch();
            if (signedIn)
            {
                PlayerPrefs.SetString(GameManager.c_antiAddictionKey, "防沉迷:登录成功");
            }
            Player.Session.Frames(2);
            return game;
        }

        /// <summary>Quits and launches the game again on the same device.</summary>
        public static GameManager Relaunch()
        {
            Player.Session.Quit();
            var game = Launch();
            Player.Session.Frames(2);
            return game;
        }

        static GameManager Launch() => Player.Session.Start(Path.Combine(s_dir, "Player.log"), Path.Combine(s_dir, "PlayerPrefs.json"), false);

        /// <summary>Runs the Player's commands; returns what they print.</summary>
        public static string Run(params string[] commands)
        {
            var output = "";
            foreach (var command in commands)
            {
                output += Player.Session.Run(command);
            }
            return output;
        }

        public static void Frames(int count) => Player.Session.Frames(count);

        /// <summary>Runs frames until the condition holds, for at most the given seconds of the wall clock, on which the
        /// game's own delays run.</summary>
        public static void Until(Func<bool> condition, float seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Player.Session.Frames(1);
                Thread.Sleep(1);
            }
            Assert.True(condition(), "the game did not get there in time");
        }

        /// <summary>Runs frames until the time server has answered the game.</summary>
        public static void Online() => Until(() => gm.mgr_schedule.onlineTime != default);

        public static string Log => File.ReadAllText(Path.Combine(s_dir, "Player.log"));
    }
}
