/*
 * Agent profiles; the Profile option stores one of these names.
 */
namespace CyroRex.Libraries.Config
{
    public enum AgentProfileType
    {
        Workstation,
        Server,
        DomainController
    }
}
