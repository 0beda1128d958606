using System.Diagnostics;

namespace CyroRex.Libraries.Logging
{
    /// <summary>
    /// Writes the agent's entries to the Application event log.
    /// </summary>
    public static class EventLogger
    {
        private const string Source = "CyroRex Agent";
        private const string LogName = "Application";

        public static void LogWarning(string message, AgentEventId eventId)
        {
            // Registering a source needs administrator rights, so it is done only where missing.
            if (!EventLog.SourceExists(Source))
            {
                EventLog.CreateEventSource(Source, LogName);
            }
            EventLog.WriteEntry(Source, message, EventLogEntryType.Warning, (int)eventId);
        }
    }
}
