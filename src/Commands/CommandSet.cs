/*
 * Implements the set command. It checks the argument count and turns the option name into a
 * RegistryConfigProperty. It then either validates the supplied value or, when no value is given,
 * checks that the option may be reset. A null value from that step means the registry entry is
 * removed instead of written. The private Execute applies the change, logs a warning with the old
 * and new values (the token excepted) and returns a summary asking for an agent restart. Errors
 * surface as InvalidUsageException, whose text MainCLI prints.
 */
using CyroRex.Libraries.Config;
using CyroRex.Libraries.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroRex.CLI.Commands
{
    public class CommandSet
    {
        public string Execute(RegistryConfig registryConfig, string[] commandArgs)
        {
            // Only one argument (the option name, which resets it to the default) or two (the name
            // and a value) are accepted; anything else throws the usage text with the list of
            // option names.
            if (commandArgs.Length != 2 && commandArgs.Length != 1)
            {
                var sbKeys = new StringBuilder();
                foreach (var s in ConfigurableOptions.AllOptions)
                {
                    sbKeys.AppendLine($"    - {s}");
                }

                throw new InvalidUsageException(
                    $@"
                    |The 'set' command is executed as follows:
                    |    CyroRex set <option-name> [<new-value>]
                    | 
                    |If you omit the parameter <new-value> the default will be set. 
                    |
                    |Where <option-name> is one of:
                    |{sbKeys}
                    |"
                );
            }

            RegistryConfigProperty configKey = ValidateKey(commandArgs[0]);
            // With two arguments the value is validated; with one, ValidateDefaultValue yields
            // null or throws for options that cannot be cleared.
            string newValue =
                commandArgs.Length == 2 ?
                    ValidateValue(registryConfig, configKey, commandArgs[1]) :
                    ValidateDefaultValue(registryConfig, configKey);

            return Execute(registryConfig, configKey, newValue);
        }

        private string Execute(RegistryConfig registryConfig, RegistryConfigProperty configKey, string newValue)
        {
            // Read before writing, so the log entry and the summary can show the value being
            // replaced.
            string currentValue = registryConfig.Get(configKey);

            // Null means "use the default", which is done by deleting the registry entry rather
            // than storing a value.
            if (newValue != null)
            {
                registryConfig.Set(configKey, newValue);
            }
            else
            {
                registryConfig.Remove(configKey);
            }

            // The token is a secret, so its values are kept out of the event log.
            var message = configKey == RegistryConfigProperty.Token ?
                $"CyroRex CLI was used to change the value of key '{configKey}'" :
                $"CyroRex CLI was used to change the value of key '{configKey}' from '{currentValue}' to '{newValue}'";

            EventLogger.LogWarning(message, AgentEventId.Main);

            return
                $@"
                |Changes applied successfully.
                |
                |Previous value: {currentValue}
                |New value:      {newValue}
                |
                |Please restart the CyroRex Agent for the changes to have effect.
                |";
        }

        private static RegistryConfigProperty ValidateKey(string strKey)
        {
            var sbKeys = new StringBuilder();
            foreach (var s in ConfigurableOptions.AllOptions)
            {
                sbKeys.AppendLine($"    - {s}");
            }

            // Enum.TryParse also accepts numeric text such as "3", so any string that parses as an
            // int is rejected, forcing a real option name.
            if (!Enum.TryParse(strKey, ignoreCase: true, out RegistryConfigProperty configKey) ||
                int.TryParse(strKey, out int _))
            {
                throw new InvalidUsageException(
                    $@"
                    |Invalid key provided: '{strKey}'.
                    |It should be one of:
                    |{sbKeys}
                    |"
                );
            }

            // The enum may hold properties that are not user-configurable; only those in
            // ConfigurableOptions can be set here.
            if (!ConfigurableOptions.AllOptions.Contains(configKey))
            {
                throw new InvalidUsageException(
                    $@"
                    |Invalid key provided: '{strKey}'.
                    |It should be one of:
                    |{sbKeys}
                    |"
                );
            }

            return configKey;
        }

        private static string ValidateValue(RegistryConfig registryConfig, RegistryConfigProperty configKey, string newValue)
        {
            switch (configKey)
            {
                case RegistryConfigProperty.SendEvents:
                    {
                        if (!DvmConnOption.TryParse(newValue, out DvmConnOption dvmOption))
                        {
                            throw new InvalidUsageException(
                                $@"
                                |Invalid value '{newValue}' for config option '{configKey}'
                                |Valid values are: DVM, DS, BOTH
                                |"
                            );
                        }

                        // Modes that send to the DVM need a non-empty DvmHost already stored, so
                        // DvmHost must be set before SendEvents.
                        if (dvmOption == DvmConnOption.OnlyDvm || dvmOption == DvmConnOption.UseBoth)
                        {
                            var dvmHostUri = registryConfig.Get(RegistryConfigProperty.DvmHost);
                            if (dvmHostUri == null || dvmHostUri.Length == 0)
                            {
                                throw new InvalidUsageException(
                                    $@"
                                    |You need to configure a valid DVM first through the DvmHost option
                                    |"
                                );
                            }
                        }
                        // The parsed option's own string form is stored, not the text the user
                        // typed.
                        return dvmOption.ToString();
                    }

                case RegistryConfigProperty.Profile:
                    {
                        // The same numeric-text rejection as in ValidateKey applies, so only a
                        // declared profile name is accepted.
                        if (!Enum.TryParse(newValue, ignoreCase: true, out AgentProfileType profileType) ||
                        int.TryParse(newValue, out int _))
                        {
                            throw new InvalidUsageException(
                                $@"
                                |Invalid value '{newValue}' for config option '{configKey}'
                                |Valid values are: {string.Join(", ", Enum.GetNames(typeof(AgentProfileType)))}
                                |"
                            );
                        }
                        // Returns the enum's declared name, so the stored value does not keep the
                        // user's casing.
                        return profileType.ToString();
                    }
                case RegistryConfigProperty.ReadEventsInterval:
                case RegistryConfigProperty.SendEventsInterval:
                case RegistryConfigProperty.MaxWinEvents:
                case RegistryConfigProperty.RecordsInDbPerType:
                case RegistryConfigProperty.MaxRecordsInDb:
                    {
                        // Only positive integers pass. int.TryParse accepts surrounding whitespace
                        // and a sign, so " +007" becomes 7 and is stored as "7", while "0" or "-1"
                        // is refused.
                        if (!int.TryParse(newValue, out int intValue) || intValue <= 0)
                        {
                            throw new InvalidUsageException(
                                $@"
                                |Invalid value '{newValue}' for config option '{configKey}'
                                |Value should be an integer.
                                |"
                            );
                        }
                        return intValue.ToString();
                    }
                default:
                    // ServerUrl, Token and DvmHost are stored exactly as given, with no checks.
                    return newValue;
            }
        }

        private string ValidateDefaultValue(RegistryConfig registryConfig, RegistryConfigProperty configKey)
        {
            // Null, which means "remove the entry", is returned for options that may fall back to
            // a default; the performance options reach it without any check.
            switch (configKey)
            {
                // These four options have no default, so clearing them is refused.
                case RegistryConfigProperty.ServerUrl:
                case RegistryConfigProperty.Token:
                case RegistryConfigProperty.SendEvents:
                case RegistryConfigProperty.Profile:
                    throw new InvalidUsageException($@"
                            |Cannot pass an empty value for config option '{configKey}'
                            |");

                case RegistryConfigProperty.DvmHost:
                    // DvmHost may be cleared only while SendEvents is in its non-DVM mode,
                    // matching the rule that DVM modes need a host.
                    var currentMode = DvmConnOption.Parse(registryConfig.Get(RegistryConfigProperty.SendEvents));
                    if (currentMode != DvmConnOption.OnlySqs)
                    {
                        throw new InvalidUsageException($@"
                            |Before removing the DvmHost configuration, you need to set SendEvents to 'DS'.
                            |");
                    }
                    break;
            }

            return null;
        }
    }
}
