using System;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Console log with a sender tag: "[sender] message". The sender is a name or the object
    /// logging (its type name is shown). WriteLine can be replaced to send the lines elsewhere.
    /// </summary>
    public static class Logger
    {
        private static readonly object LogLock = new object();

        /// <summary>
        /// Where each finished line goes; Console.WriteLine by default.
        /// </summary>
        public static Action<string> WriteLine = Console.WriteLine;

        /// <summary>
        /// Set by a running debug build; the console colour is only changed while this is true.
        /// </summary>
        public static bool RunningDebug;

        public static void Log(object sender, object message, ConsoleColor color = ConsoleColor.White)
        {
            var name = sender as string ?? sender?.GetType().Name ?? "null";
            var line = $"[{DateTime.Now:HH:mm:ss}] [{name}] {message}";
            lock (LogLock)
            {
                if (RunningDebug)
                    Console.ForegroundColor = color;
                WriteLine?.Invoke(line);
                if (RunningDebug)
                    Console.ResetColor();
            }
        }
    }
}
