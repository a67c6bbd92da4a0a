// The start: dotnet run --project player -- [--data DIR] [--lang LANGUAGE] [--scene FirstLoad|TestTool]
// builds the first scene and runs the commands read from standard input, one a line. Typed at a terminal, the frames
// also run in real time between commands; from a file or a pipe, game time passes only by wait.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, lang = null, scene = null;
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            if (args[i] == "--data" && value != null)
                data = value;
            else if (args[i] == "--lang" && Enum.TryParse(value, true, out SystemLanguage _))
                lang = value;
            else if (args[i] == "--scene" && value != null)
                scene = value;
            else
            {
                Console.Error.WriteLine("usage: player [--data DIR] [--lang LANGUAGE] [--scene FirstLoad|TestTool]");
                return 2;
            }
        }
        GamePlayer.Start(data, lang, scene);
        Console.WriteLine(GamePlayer.Help);
        string line;
        if (Console.IsInputRedirected)
        {
            while (!GamePlayer.Ended && (line = Console.ReadLine()) != null)
                GamePlayer.Execute(line, Console.Out);
            return 0;
        }
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string l;
            while ((l = Console.ReadLine()) != null)
                lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        double ran = 0;
        while (!GamePlayer.Ended && !lines.IsCompleted)
        {
            if (lines.TryTake(out line, 5))
                GamePlayer.Execute(line, Console.Out);
            for (double step = 1.0 / Application.targetFrameRate; ran + step <= clock.Elapsed.TotalSeconds && !GamePlayer.Ended; ran += step)
                GamePlayer.Frame();
        }
        return 0;
    }
}
