// The start: does the Unity player's part. Program: starts the player and feeds it the commands typed on standard input,
// running frames while no command is pending.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Velvavan.Example
{
    /// <summary>
    /// Standard input is read on a background thread into a queue, so the main thread keeps running
    /// frames while it waits. The main thread executes one line per pass.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            var lines = new BlockingCollection<string>();
            // A background thread does not keep the process alive while ReadLine blocks after the
            // loop ends.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // End of input marks the queue complete. The loop leaves once every queued line is
                // done.
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            try
            {
                Player.Start();
                Console.WriteLine("The first page shows. Commands: " + Player.Commands);
                while (!Player.HasQuit)
                {
                    // A non-blocking take: a queued line runs before any more frames.
                    if (lines.TryTake(out var line))
                    {
                        Console.WriteLine("> " + line);
                        var output = Player.Execute(line);
                        if (output.Length > 0) Console.WriteLine(output);
                    }
                    else if (lines.IsCompleted) break;
                    else
                    {
                        // When idle, each pass runs one frame and then sleeps 10 ms.
                        Host.RunFrame();
                        Thread.Sleep(10);
                    }
                }
                // Returns 0 on quit or at end of input. Errors in single commands are handled
                // inside Execute, so only a failing Start or loop reaches the catch and returns 1.
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
                return 1;
            }
            finally
            {
                // Runs on both exits, so a started portal is disposed and the hosts variable
                // restored.
                Player.Stop();
            }
        }
    }
}
