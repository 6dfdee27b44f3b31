using System;
using System.IO;

namespace Common.Helper
{
    /// <summary>
    /// Writes the client's errors to a log file in the client's folder, one line per entry.
    /// </summary>
    public static class Logger
    {
        private static readonly object _lock = new object();

        public static string LogFile { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Client.log");

        public static void Error(Exception ex, int eventId = 0, string source = null)
        {
            write("ERROR", $"[{eventId}]{(source == null ? "" : " " + source)} {ex}");
        }

        public static void Error(string message)
        {
            write("ERROR", message);
        }

        public static void Warning(string message)
        {
            write("WARNING", message);
        }

        public static void Warning(Exception ex)
        {
            write("WARNING", ex.ToString());
        }

        /// <summary>
        /// Writes an exception of little weight (one a page recovers from) at the verbose level.
        /// </summary>
        public static void VerboseError(Exception ex)
        {
            write("VERBOSE", ex.ToString());
        }

        public static void VerboseInfo(string message)
        {
            write("VERBOSE", message);
        }

        public static void Info(string message)
        {
            write("INFO", message);
        }

        private static void write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    File.AppendAllText(LogFile, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
                // A log that cannot be written must not stop the client.
            }
        }
    }
}
