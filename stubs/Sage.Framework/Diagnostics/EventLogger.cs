// Stand-in for Sage.Diagnostics.EventLogger and IEventLogger (the maker's diagnostics library):
// appends each message as one line to <LibraryManager root>/Logs/EventLog.txt and to the trace
// listeners. Logging never throws; a thread may switch it off for itself.
using System;
using System.Diagnostics;
using System.IO;
using Sage.Configuration;

namespace Sage.Diagnostics
{
    public interface IEventLogger
    {
        void WriteMessage(string source, string message, MessageType type);
    }

    /// <summary>An IEventLogger that writes through EventLogger.</summary>
    public class EventLoggerService : IEventLogger
    {
        public void WriteMessage(string source, string message, MessageType type)
        {
            EventLogger.WriteMessage(source, message, type);
        }
    }

    public static class EventLogger
    {
        private static readonly object _lock = new object();

        [ThreadStatic]
        private static bool _disabledForThisThread;

        public static bool IsLoggingEnabledForThisThread
        {
            get { return !_disabledForThisThread; }
            set { _disabledForThisThread = !value; }
        }

        public static void WriteMessage(string source, string message, MessageType type)
        {
            if (!IsLoggingEnabledForThisThread)
            {
                return;
            }
            string line = string.Format("{0:s} {1} {2}: {3}", DateTime.Now, type, source, message);
            try
            {
                Trace.WriteLine(line);
                lock (_lock)
                {
                    string folder = Path.Combine(LibraryManager.Root, "Logs");
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "EventLog.txt"), line + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // A log that cannot be written loses the message; the caller goes on.
            }
        }
    }
}
