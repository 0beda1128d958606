/*
 * Marks wrong command-line use; ToString returns only the given message, which MainCLI prints.
 */
using System;

namespace CyroRex.CLI
{
    public class InvalidUsageException : Exception
    {
        private string message;

        public InvalidUsageException(string message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return message;
        }
    }
}
