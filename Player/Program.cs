// Stands in for a built Unity player: runs the scene at about 30 frames a second and takes commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;

namespace Player
{
    /// <summary>
    /// All of the game's work runs on this thread, between the frame ticks and the commands of the
    /// loop below; stdin is read on a thread of its own.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            // The first argument names the log file and the second the prefs file. Each one left
            // out falls back to its default.
            Session.Start(args.Length > 0 ? args[0] : "Player.log", args.Length > 1 ? args[1] : "PlayerPrefs.json");
            var lines = new BlockingCollection<string>();
            // Console.ReadLine blocks, so it runs on a background thread that queues each line.
            // Frames keep ticking while no input arrives, and the thread does not keep the process
            // alive.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // At end of input the queue is closed, so the loop ends once every queued command
                // has run.
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var frameTime = TimeSpan.FromSeconds(1 / 30.0);
            var clock = Stopwatch.StartNew();
            var next = TimeSpan.Zero;
            while (true)
            {
                var left = next - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                {
                    Session.Frames(1);
                    next += frameTime;
                    // After a stall, the schedule restarts from now instead of running the missed
                    // frames in a burst.
                    if (next < clock.Elapsed) next = clock.Elapsed + frameTime;
                    continue;
                }
                // A command is awaited no longer than the time left until the next frame is due.
                if (lines.TryTake(out var command, left))
                {
                    if (command.Trim() == "quit") break;
                    Console.Write(Session.Run(command));
                }
                else if (lines.IsCompleted) break;
            }
            Session.Quit();
        }
    }
}
