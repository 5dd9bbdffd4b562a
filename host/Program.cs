// The console host: does Unity's part. It builds the scene, runs the frame loop and reads the
// player's commands, one per line, from standard input (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Invariant culture makes number parsing such as "0.5" independent of the machine's locale.
    /// </summary>
    public static int Main(string[] args)
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // PROGRAM_DATA, when set and non-empty, is the data folder. Otherwise it is "data" under
        // the working directory.
        Application.persistentDataPath = Environment.GetEnvironmentVariable("PROGRAM_DATA") is string d && d.Length > 0
            ? d : Path.Combine(Directory.GetCurrentDirectory(), "data");
        Directory.CreateDirectory(Application.persistentDataPath);
        // The scene builder is assigned before Start, which loads the scene.
        SceneManager.builder = SceneBuilder.Build;
        SceneBuilder.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // Each command is echoed so the output reads as a transcript.
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            // A failing command prints its inner message and the loop continues.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }
        SceneBuilder.Quit();
        return 0;
    }

    private static void Run(string line)
    {
        // Words split on spaces, so call arguments cannot contain spaces. Set rejoins the
        // remaining words, so its value can.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var rest = words.Length > 2 ? words[2..] : new string[0];
        switch (words[0])
        {
            // "frames N" steps the engine N times.
            case "frames": for (int i = int.Parse(words[1]); i > 0; i--) Engine.Step(); break;
            case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "call":
                var r = Commands.Call(words[1], words[2], words[3..]);
                if (r != null) Console.WriteLine(Commands.Show(r));
                break;
            case "show": Console.WriteLine(Commands.Show(Commands.Resolve(words[1], out _, out _))); break;
            case "set": Commands.Set(words[1], string.Join(" ", rest)); break;
            case "click": Commands.Click(words[1]); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }
}
