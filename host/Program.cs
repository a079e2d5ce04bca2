// The start: builds the scenes, runs the frames on the engine clock (in real time, or faster with
// the speed setting) and takes the player's typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Sets the invariant culture on this thread and as the default for new threads, so
            // number parsing and "P0" formatting do not depend on the machine's settings.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Settings settings = Settings.Parse(args);
            settings.Apply();
            Scenes.Register();
            Engine.LoadScene(0);

            Queue<string> typed = new Queue<string>();
            // ReadLine blocks, so input is read on its own thread while frames keep running. When
            // input ends, "quit" is queued so the loop stops.
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lock (typed)
                    {
                        typed.Enqueue(line);
                    }
                }
                lock (typed)
                {
                    typed.Enqueue("quit");
                }
            });
            // A background thread does not keep the process alive after Main returns.
            reader.IsBackground = true;
            reader.Start();
            Console.WriteLine("Ready. " + Commands.Help);

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (true)
            {
                string[] lines;
                lock (typed)
                {
                    // The lines are copied and the queue cleared under the lock, then run outside
                    // it, so a slow command never holds up the reader.
                    lines = typed.ToArray();
                    typed.Clear();
                }
                foreach (string line in lines)
                {
                    if (line.Trim() == "quit")
                    {
                        // Returns at once; any later lines in the same batch are not run.
                        return 0;
                    }
                    Console.WriteLine(Commands.Run(line));
                }
                double now = clock.Elapsed.TotalSeconds;
                // Elapsed real time is scaled by speed: 0.02 s between loops at speed 4 advances
                // the engine by 0.08 s. The delta includes the time spent running commands.
                Engine.Step((float)((now - last) * settings.speed));
                last = now;
                // Pauses about 15 ms on each loop, which limits how often frames run.
                Thread.Sleep(15);
            }
        }
    }
}
