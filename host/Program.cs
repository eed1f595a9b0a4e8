using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: dotnet run --project host -- [server url]. Builds the scene, runs frames in real
/// time and reads one command a line from standard input, printing the screen after each.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Host host = Host.Build(args.Length > 0 ? args[0] : "http://127.0.0.1:4567");
        host.realTime = true;
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        });
        reader.IsBackground = true;
        reader.Start();
        Console.Write(host.Run("look"));
        while (!Engine.quit)
        {
            if (lines.TryTake(out string line))
            {
                Console.WriteLine("> " + line);
                Console.Write(host.Run(line));
            }
            else if (lines.IsCompleted)
            {
                Application.Quit();
            }
            else
            {
                host.Frame();
            }
        }
    }
}
