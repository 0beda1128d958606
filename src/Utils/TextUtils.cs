/*
 * Removes leading whitespace up to a '|' on each line, so indented verbatim text prints flush
 * left.
 */
using System.Text.RegularExpressions;

namespace CyroRex.CLI.Utils
{
    internal class TextUtils
    {
        public static string TrimMultiLine(string message)
        {
            return Regex.Replace(message, @"^\s+\|", "", RegexOptions.Multiline);
        }
    }
}
