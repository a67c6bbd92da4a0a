// Shared helper of the plug-in stand-ins (stands in for the SDKs' own main-thread dispatchers): runs posted
// callbacks from the engine's frame loop and drops them on EngineHost reset.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class PluginLoop
{
    private static readonly List<Action> queue = new List<Action>();
    private static bool hooked;
    private static Action reset;

    // Raised when EngineHost resets; plug-ins with static state clear it here.
    public static event Action Reset
    {
        add { Hook(); reset += value; }
        remove { reset -= value; }
    }

    // Bumped on every reset, so late answers of work started before it are dropped.
    public static int Generation { get; private set; }

    public static void Hook()
    {
        lock (queue)
        {
            if (hooked)
                return;
            hooked = true;
        }
        EngineHost.TweenStep += Run;
        EngineHost.ResetHooks += Clear;
    }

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
        Hook();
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

    private static void Clear()
    {
        lock (queue)
        {
            queue.Clear();
            Generation++;
        }
        if (reset != null)
            reset();
    }
}
