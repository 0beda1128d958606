using System;
using System.Linq;

namespace CyroRex.Libraries.Config
{
    /// <summary>
    /// How the agent sends events: to the DVM only, to SQS only, or to both. There is one instance
    /// per mode, so instances can be compared with == and !=.
    /// </summary>
    public sealed class DvmConnOption
    {
        public static readonly DvmConnOption OnlyDvm = new DvmConnOption("DVM");
        public static readonly DvmConnOption OnlySqs = new DvmConnOption("DS");
        public static readonly DvmConnOption UseBoth = new DvmConnOption("BOTH");

        private static readonly DvmConnOption[] all = { OnlyDvm, OnlySqs, UseBoth };

        private readonly string name;

        private DvmConnOption(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Matches the stored names ignoring case; false for anything else, null included.
        /// </summary>
        public static bool TryParse(string value, out DvmConnOption option)
        {
            option = all.FirstOrDefault(o => string.Equals(o.name, value, StringComparison.OrdinalIgnoreCase));
            return option != null;
        }

        public static DvmConnOption Parse(string value)
        {
            if (!TryParse(value, out DvmConnOption option))
            {
                throw new ArgumentException($"Invalid SendEvents mode: '{value}'", nameof(value));
            }
            return option;
        }

        /// <summary>
        /// Returns the upper-case name that is stored in the registry.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
