namespace CyroRex.Libraries.Logging
{
    /// <summary>
    /// The event ids that the agent writes to the event log.
    /// </summary>
    public enum AgentEventId
    {
        Main
    }
}
