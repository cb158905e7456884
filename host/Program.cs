using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using StandIn;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part. Builds each scene when it is loaded, starting with the
    /// Preloader, runs the frames in real time, and reads the player's commands from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data");
            Application.DataPath = data >= 0 && data + 1 < args.Length
                ? Path.GetFullPath(args[data + 1])
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
            Scenes.Register();

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double next = 0;
            void RealTimeFrame(float delta)
            {
                next += delta;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                Engine.Frame(delta);
                if (!Engine.QuitRequested) return;
                PlayerPrefs.Save();
                Environment.Exit(0);
            }

            var player = new Player(RealTimeFrame);
            Engine.LoadScene(SceneNamesProvider.Preloader);
            while (!commands.IsCompleted)
            {
                if (commands.TryTake(out string line))
                {
                    Console.WriteLine("> " + line);
                    if (!player.Run(line)) break;
                }
                else RealTimeFrame(Player.FrameTime);
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
