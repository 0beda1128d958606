/*
 * Builds the text table that the list command shows. Execute gathers each configurable option's
 * current value and measures the longest option name and the longest value. ListOptions then
 * renders the basic and performance groups with those same column widths, so the two tables line
 * up, and the results are joined. Performance values come from the ConfigManager singleton, while
 * the other options are read straight from the registry config passed in.
 */
using CyroRex.Libraries.Config;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CyroRex.CLI.Commands
{
    public class CommandList
    {
        /// <summary>
        /// Extra dashes added to the divider beyond the widest name plus the widest value, covering
        /// the leading space and the " | " separator.
        /// </summary>
        private const int TotalExtraPadding = 5;

        public string Execute(RegistryConfig registryConfig)
        {
            var currentValues = new Dictionary<RegistryConfigProperty, string>();
            foreach (var opt in ConfigurableOptions.AllOptions)
            {
                // A null value becomes empty text, so the length measurement below and the table
                // output never see null.
                currentValues.Add(opt, GetCurrentValueForOption(registryConfig, opt) ?? "");
            }
            // Max throws on an empty sequence, but AllOptions always holds the ten options listed
            // in ConfigurableOptions.
            int maxKeyLength = currentValues.Keys.Select(s => s.ToString().Length).Max();
            int maxValueLength = currentValues.Values.Select(s => s.Length).Max();

            var sb = ListOptions("Basic Options", currentValues, ConfigurableOptions.BasicOptions, maxKeyLength, maxValueLength);
            var sb2 = ListOptions("Performance Options", currentValues, ConfigurableOptions.PerformanceOptions, maxKeyLength, maxValueLength);

            return sb.Append(sb2.ToString()).ToString();
        }

        public StringBuilder ListOptions(string optionsTitle, Dictionary<RegistryConfigProperty, string> currentValues, IList<RegistryConfigProperty> options, int maxKeyLength, int maxValueLength)
        {
            // With maxKeyLength 18 this yields " {0, -18} | {1}", which left-aligns each name in
            // an 18-wide column.
            string format = $" {{0, -{maxKeyLength}}} | {{1}}";
            string divider = "".PadLeft(maxKeyLength + maxValueLength + TotalExtraPadding, '-');

            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine(divider);
            sb.AppendLine(string.Format(format, optionsTitle, "Current Value"));
            sb.AppendLine(divider);

            foreach (var s in options)
            {
                sb.AppendLine(string.Format(format, s, currentValues[s]));
            }
            return sb;
        }

        private string GetCurrentValueForOption(RegistryConfig registryConfig, RegistryConfigProperty option)
        {
            var conf = ConfigManager.GetInstance();
            // Performance options report the values the ConfigManager holds; any other option
            // falls back to its raw registry entry, which may be null.
            switch (option)
            {
                case RegistryConfigProperty.ReadEventsInterval:
                    return conf.ReadEventsIntervalSeconds.ToString();
                case RegistryConfigProperty.SendEventsInterval:
                    return conf.SendEventsIntervalSeconds.ToString();
                case RegistryConfigProperty.MaxWinEvents:
                    return conf.MaxWinEventsToReadAtOnce.ToString();
                case RegistryConfigProperty.RecordsInDbPerType:
                    return conf.NumRecordsToReadFromDbAtOnce.ToString();
                case RegistryConfigProperty.MaxRecordsInDb:
                    return conf.MaxRecordsInDbByEventType.ToString();
                default:
                    return registryConfig.Get(option);
            }
        }
    }
}
