// The start: dotnet run --project player -- [--data DIR] [--lang LANGUAGE] [--scene FirstLoad|TestTool]
// builds the first scene and then runs the commands typed on standard input, one a line.
using System;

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
            else if (args[i] == "--lang" && value != null)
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
        while (!GamePlayer.Ended && (line = Console.ReadLine()) != null)
            GamePlayer.Execute(line, Console.Out);
        return 0;
    }
}
