// Stand-in for UnityEngine.Debug: every line goes to the log (standard error) and is kept in
// Debug.Lines so that tests can read what was logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static readonly List<string> Lines = new List<string>();

        static void Write(string level, object message)
        {
            string line = level + (message == null ? "Null" : message.ToString());
            Lines.Add(line);
            Console.Error.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
    }
}
