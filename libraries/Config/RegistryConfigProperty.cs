namespace CyroRex.Libraries.Config
{
    /// <summary>
    /// The agent's settings; each is stored in the registry as a value named after its member.
    /// </summary>
    public enum RegistryConfigProperty
    {
        ServerUrl,
        Token,
        SendEvents,
        Profile,
        DvmHost,
        ReadEventsInterval,
        SendEventsInterval,
        MaxWinEvents,
        RecordsInDbPerType,
        MaxRecordsInDb
    }
}
