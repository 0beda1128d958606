using Microsoft.Win32;

namespace CyroRex.Libraries.Config
{
    /// <summary>
    /// The agent's settings in the registry, under HKEY_LOCAL_MACHINE, one string value per
    /// property.
    /// </summary>
    public class RegistryConfig
    {
        private const string AgentKeyPath = @"SOFTWARE\CyroRex\Agent";

        // Null when the key was opened read-only and does not exist: every value is then absent.
        private readonly RegistryKey key;

        /// <summary>
        /// A null keyPath means the agent's own key. With writeEnabled the key is created where it
        /// is missing; without it the key is only opened, read-only.
        /// </summary>
        public RegistryConfig(string keyPath, bool writeEnabled)
        {
            keyPath = keyPath ?? AgentKeyPath;
            key = writeEnabled ?
                Registry.LocalMachine.CreateSubKey(keyPath) :
                Registry.LocalMachine.OpenSubKey(keyPath, writable: false);
        }

        /// <summary>
        /// Returns null where the value is absent.
        /// </summary>
        public string Get(RegistryConfigProperty property)
        {
            return key?.GetValue(property.ToString())?.ToString();
        }

        public void Set(RegistryConfigProperty property, string value)
        {
            key.SetValue(property.ToString(), value, RegistryValueKind.String);
        }

        public void Remove(RegistryConfigProperty property)
        {
            key.DeleteValue(property.ToString(), throwOnMissingValue: false);
        }
    }
}
