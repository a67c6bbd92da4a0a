using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the game as the player starts it, in its own persistentDataPath; the game's log is kept in Log.
public sealed class GameRun : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out, writer;

    public GameRun(string scene = null, string lang = null)
    {
        // The game's servers are never asked for real: with no server stand-in, an address on this machine nobody answers.
        if (Environment.GetEnvironmentVariable("GAME_SERVER") == null)
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:9/");
        // Synchronized: the server stand-in writes from its own thread.
        Console.SetOut(writer = TextWriter.Synchronized(log));
        GamePlayer.Start(DataDir, lang, scene);
    }

    public string Log
    {
        get { lock (writer) return log.ToString(); }
    }

    // Runs player command lines; returns what they printed.
    public string Do(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines)
            GamePlayer.Execute(line, output);
        return output.ToString();
    }

    // Launch and the first lobby show.
    public GameRun ToLobby()
    {
        Do("wait 4");
        return this;
    }

    // Every open popup closed, top first.
    public void CloseAll()
    {
        for (int i = 0; i < 20 && PopupManager.Inst.CurrentPopup != null; i++)
            Do("call " + Id(PopupManager.Inst.CurrentPopup) + " OnEventClose", "wait 0.6");
    }

    // The app quit and opened again on the same data, as a new process (the engine's error list starts anew, so it is
    // checked first); returns where the new run's log starts.
    public int Relaunch(string lang = null)
    {
        Assert.Empty(EngineHost.Errors);
        Do("quit");
        int from = Log.Length;
        GamePlayer.Start(DataDir, lang);
        ToLobby();
        return from;
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static string Id(Component c) => Id(c.gameObject);

    public static string Id(GameObject go) => go.GetInstanceID().ToString();

    public void Dispose()
    {
        Console.SetOut(console);
        EngineHost.Reset();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}
