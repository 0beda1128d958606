using System;

namespace CyroRex.Libraries.Config
{
    /// <summary>
    /// The agent's effective settings: the registry's values, or the defaults where a value is
    /// absent or not a whole number.
    /// </summary>
    public class ConfigManager
    {
        private static readonly Lazy<ConfigManager> instance =
            new Lazy<ConfigManager>(() => new ConfigManager(new RegistryConfig(null, writeEnabled: false)));

        private readonly RegistryConfig registryConfig;

        private ConfigManager(RegistryConfig registryConfig)
        {
            this.registryConfig = registryConfig;
        }

        /// <summary>
        /// One shared instance, made on the first call.
        /// </summary>
        public static ConfigManager GetInstance()
        {
            return instance.Value;
        }

        public int ReadEventsIntervalSeconds
        {
            get { return GetInt(RegistryConfigProperty.ReadEventsInterval, 60); }
        }

        public int SendEventsIntervalSeconds
        {
            get { return GetInt(RegistryConfigProperty.SendEventsInterval, 60); }
        }

        public int MaxWinEventsToReadAtOnce
        {
            get { return GetInt(RegistryConfigProperty.MaxWinEvents, 1000); }
        }

        public int NumRecordsToReadFromDbAtOnce
        {
            get { return GetInt(RegistryConfigProperty.RecordsInDbPerType, 1000); }
        }

        public int MaxRecordsInDbByEventType
        {
            get { return GetInt(RegistryConfigProperty.MaxRecordsInDb, 100000); }
        }

        // Read on every access, so a value stored after the instance was made is seen.
        private int GetInt(RegistryConfigProperty property, int defaultValue)
        {
            return int.TryParse(registryConfig.Get(property), out int value) ? value : defaultValue;
        }
    }
}
