using System;
using System.Diagnostics;

namespace TrackIt.Utility.Common.Logging
{
    /// <summary>
    /// Writes the components' log lines, one line a call, to <see cref="Trace"/>.
    /// </summary>
    public static class Log
    {
        /// <summary>Writes a debug line.</summary>
        public static void Debug(string category, string message)
        {
            Write("DEBUG", category, message);
        }

        /// <summary>Writes an information line, whatever the level.</summary>
        public static void InfoForce(string category, string message)
        {
            Write("INFO", category, message);
        }

        /// <summary>Writes a warning line.</summary>
        public static void Warn(string category, string message)
        {
            Write("WARN", category, message);
        }

        /// <summary>Writes a warning line about an exception, with a formatted message.</summary>
        public static void Warn(Exception exception, string format, params object[] args)
        {
            Write("WARN", exception.GetType().Name, string.Format(format, args) + " " + exception.Message);
        }

        /// <summary>Writes that a call begins, and returns a started stopwatch for <see cref="TraceOut"/>.</summary>
        public static Stopwatch TraceIn(string category)
        {
            Write("TRACE", category, "in");
            return Stopwatch.StartNew();
        }

        /// <summary>Writes that a call ends, with the time it took.</summary>
        public static void TraceOut(string category, Stopwatch stopwatch)
        {
            Write("TRACE", category, "out after " + stopwatch.ElapsedMilliseconds + " ms");
        }

        private static void Write(string level, string category, string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("O") + " " + level + " [" + category + "] " + message);
        }
    }
}
