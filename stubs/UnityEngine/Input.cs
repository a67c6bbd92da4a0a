// Stand-in for Unity's Input (engine not on this machine): keys and touches are fed by the host, each for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Ended
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> keyUpFrame = new Dictionary<KeyCode, int>();
        static readonly List<Touch> touches = new List<Touch>();
        static int touchFrame = -1;

        static Input()
        {
            EngineHost.ResetHooks += () =>
            {
                keyUpFrame.Clear();
                touches.Clear();
            };
        }

        // The key reads as released during the next frame only.
        public static void HostKeyUp(KeyCode key)
        {
            keyUpFrame[key] = Time.frameCount + 1;
        }

        // The touch is reported during the next frame only.
        public static void HostTouch(Touch touch)
        {
            if (touchFrame != Time.frameCount + 1)
                touches.Clear();
            touchFrame = Time.frameCount + 1;
            touches.Add(touch);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            int frame;
            return keyUpFrame.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        public static int touchCount
        {
            get { return touchFrame == Time.frameCount ? touches.Count : 0; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }
}
