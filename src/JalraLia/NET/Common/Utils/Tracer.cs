using System;
using System.Diagnostics;
using System.IO;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// The programs' trace: every line goes to the debug trace listeners, and to a text file in the
    /// temporary folder while <see cref="IsTextFileTraceEnabled"/> is set.
    /// </summary>
    public static class Tracer
    {
        private static readonly object _lock = new object();

        public static bool IsTextFileTraceEnabled { get; set; }

        public static string TextFilePath { get; set; } =
            Path.Combine(Path.GetTempPath(), Process.GetCurrentProcess().ProcessName + ".trace.txt");

        public static void TraceWrite(string message)
        {
            TraceWrite(message, true);
        }

        /// <param name="success">false marks the line as an error.</param>
        public static void TraceWrite(string message, bool success)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Environment.CurrentManagedThreadId}] {(success ? "" : "ERROR: ")}{message}";
            Trace.WriteLine(line);
            if (!IsTextFileTraceEnabled)
                return;
            try
            {
                lock (_lock)
                    File.AppendAllText(TextFilePath, line + Environment.NewLine);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Tracer: " + ex.Message);
            }
        }

        public static void TraceException(Exception ex, string where)
        {
            TraceWrite($"Exception in {where}: {ex}", false);
        }

        public static void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            TraceWrite($"Unhandled exception (terminating: {e.IsTerminating}): {e.ExceptionObject}", false);
        }
    }
}
