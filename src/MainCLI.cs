/*
 * Entry point of the agent's configuration CLI. Main builds a writable RegistryConfig and passes
 * the first argument to ProcessCommand, which dispatches to the list or set command with the
 * remaining arguments. The returned text is printed after TrimMultiLine, and the outcome becomes
 * the exit code.
 */
using CyroRex.CLI.Commands;
using CyroRex.CLI.Utils;
using CyroRex.Libraries.Config;
using System;
using System.Linq;

namespace CyroRex.CLI
{
    public class MainCLI
    {
        private static int Main(string[] args)
        {
            // With no arguments the usage text is printed, and the process still reports failure.
            if (args.Length == 0)
            {
                System.Console.WriteLine(TextUtils.TrimMultiLine(GetUsage()));
                return (int)ExitCode.Error;
            }

            try
            {
                var resultMsg = ProcessCommand(
                    new RegistryConfig(null, writeEnabled: true),
                    args[0],
                    args.Skip(1).ToArray()
                );

                Console.WriteLine(TextUtils.TrimMultiLine(resultMsg));
                return (int)ExitCode.Success;
            }
            catch (InvalidUsageException ex)
            {
                // Usage errors go to standard error with exit code 1; any other exception is not
                // caught here.
                Console.Error.WriteLine(TextUtils.TrimMultiLine(ex.ToString()));
                return (int)ExitCode.Error;
            }
        }

        public static string ProcessCommand(RegistryConfig rc, string command, params string[] commandArgs)
        {
            // Matching ignores case and leading slashes, so "/LIST", "list" and "List" all run the
            // list command.
            switch (command.ToLowerInvariant().TrimStart('/'))
            {
                case "list":
                    return new CommandList().Execute(rc);

                case "set":
                    return new CommandSet().Execute(rc, commandArgs);

                default:
                    throw new InvalidUsageException(
                        $"You provided an invalid option: '{command}'"
                    );
            }
        }

        private static string GetUsage()
        {
            return @"
                |CyroRex Agent CLI
                |© 2018, CyroRex, Inc. All rights reserved.
                | 
                |Usage:
                |    CyroRex list
                |    CyroRex set <option-name> [<new-value>]
                |
                |Details:
                |    list: Lists all the configurable options, with their current values.
                |    set:  Changes the value of one of the options (use the option names returned
                |          by 'list'). Leave out the parameter <new-value> to set the default.";
        }
    }

    /// <summary>
    /// Process exit status: 0 when a command ran, 1 for usage errors or no arguments.
    /// </summary>
    internal enum ExitCode
    {
        Success = 0,
        Error = 1
    }
}
