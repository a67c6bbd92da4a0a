// Shared helper of the stand-ins (stands in for the SDKs' own main-thread dispatchers): runs posted callbacks from the
// engine's frame loop and drops them on EngineHost reset.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class PluginLoop
{
    private static readonly List<Action> queue = new List<Action>();

    static PluginLoop()
    {
        EngineHost.TweenStep += Run;
        EngineHost.ResetHooks += () =>
        {
            lock (queue)
            {
                queue.Clear();
                Generation++;
            }
        };
    }

    // Bumped on every reset, so late answers of work started before it are dropped.
    public static int Generation { get; private set; }

    // Runs the action on the main thread in the next frame (after coroutines), unless a reset came in between.
    public static void Post(Action action, int generation)
    {
        lock (queue)
        {
            if (generation == Generation)
                queue.Add(action);
        }
    }

    public static void Post(Action action)
    {
        Post(action, Generation);
    }

    private static void Run(float deltaTime)
    {
        Action[] due;
        lock (queue)
        {
            due = queue.ToArray();
            queue.Clear();
        }
        foreach (Action action in due)
            action();
    }
}
