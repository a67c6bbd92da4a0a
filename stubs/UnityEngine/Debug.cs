// Stand-in for Unity's Debug log (engine not on this machine): one line per message with the game time.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            Console.Out.WriteLine("[t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + kind + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }
    }
}
