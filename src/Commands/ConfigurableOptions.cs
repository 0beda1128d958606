/*
 * Defines which registry properties the CLI lets users see and change, split into basic and
 * performance groups. The list command prints the groups in this order, and the set command
 * accepts only members of AllOptions.
 */
using CyroRex.Libraries.Config;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace CyroRex.CLI.Commands
{
    public class ConfigurableOptions
    {
        public static readonly IList<RegistryConfigProperty> BasicOptions =
            new List<RegistryConfigProperty>()
            {
                RegistryConfigProperty.ServerUrl,
                RegistryConfigProperty.Token,
                RegistryConfigProperty.SendEvents,
                RegistryConfigProperty.Profile,
                RegistryConfigProperty.DvmHost
            };

        public static readonly IList<RegistryConfigProperty> PerformanceOptions =
            new List<RegistryConfigProperty>()
            {
                RegistryConfigProperty.ReadEventsInterval,
                RegistryConfigProperty.SendEventsInterval,
                RegistryConfigProperty.MaxWinEvents,
                RegistryConfigProperty.RecordsInDbPerType,
                RegistryConfigProperty.MaxRecordsInDb
            };

        /// <summary>
        /// Built afresh on each access as an immutable copy holding the basic options first, then
        /// the performance ones, ten in all, so callers cannot alter the shared lists through it.
        /// </summary>
        public static IList<RegistryConfigProperty> AllOptions
        {
            get
            {
                ImmutableList<RegistryConfigProperty>.Builder builder = ImmutableList.CreateBuilder<RegistryConfigProperty>();
                builder.AddRange(BasicOptions);
                builder.AddRange(PerformanceOptions);
                return builder.ToImmutableList();
            }
        }
    }
}
