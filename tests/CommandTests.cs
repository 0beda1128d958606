/*
 * Tests the agent CLI at two levels: Run calls ProcessCommand directly with a write-enabled
 * RegistryConfig, and RunMain invokes the private Main by reflection with the console redirected.
 * Each test sets up values through rc, runs a command, then reads the stored value back with
 * rc.Get or parses the "list" table with Row. AssertSet covers both outcomes of a set: a refusal
 * must throw InvalidUsageException and leave the value absent. Dispose clears every option after
 * each test, so every test starts from empty values and the list shows defaults.
 */
using CyroRex.CLI;
using CyroRex.CLI.Commands;
using CyroRex.Libraries.Config;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// Every test uses the agent's one registry key and the one shared ConfigManager.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyroRex.Tests
{
    /// <summary>
    /// Runs the CLI as Main does, against the registry and event log that the test command puts in
    /// temporary folders.
    /// </summary>
    public class CommandTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own RegistryConfig, but all
        /// of them write the same shared key.
        /// </summary>
        private readonly RegistryConfig rc = new RegistryConfig(null, writeEnabled: true);

        /// <summary>
        /// xUnit calls this after every test; removing all of AllOptions keeps a value set in one
        /// test from leaking into the next.
        /// </summary>
        public void Dispose()
        {
            foreach (var option in ConfigurableOptions.AllOptions)
            {
                rc.Remove(option);
            }
        }

        /// <summary>
        /// InvalidUsageException is not caught here, so tests can assert on it with Assert.Throws.
        /// </summary>
        private string Run(string command, params string[] args)
        {
            return MainCLI.ProcessCommand(rc, command, args);
        }

        /// <summary>
        /// Main is non-public and static, so it is found by reflection; the exit code comes back
        /// boxed and is cast to int.
        /// </summary>
        private static int RunMain(string[] args, out string stdout, out string stderr)
        {
            var main = typeof(MainCLI).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            // The real writers are saved so that they can be restored afterwards.
            TextWriter oldOut = Console.Out, oldErr = Console.Error;
            var outWriter = new StringWriter();
            var errWriter = new StringWriter();
            Console.SetOut(outWriter);
            Console.SetError(errWriter);
            try
            {
                return (int)main.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring in finally means later tests and the runner write to the real console
                // even if Main throws; the out parameters are assigned here, so they hold the
                // captured text on every path.
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                stdout = outWriter.ToString();
                stderr = errWriter.ToString();
            }
        }

        // The value shown in the option's row of the "list" output.
        private static string Row(string listOutput, RegistryConfigProperty option)
        {
            return Regex.Match(listOutput, $@"^ {option} +\| (.*)$", RegexOptions.Multiline).Groups[1].Value.TrimEnd();
        }

        // A null expected value means the value is refused and nothing is stored.
        private void AssertSet(RegistryConfigProperty key, string value, string expected)
        {
            if (expected == null)
            {
                Assert.Throws<InvalidUsageException>(() => Run("set", key.ToString(), value));
            }
            else
            {
                Run("set", key.ToString(), value);
            }
            // Runs in both branches: after a refusal the value must still be null, so nothing was
            // stored.
            Assert.Equal(expected, rc.Get(key));
        }

        [Fact]
        public void NoArgumentPrintsUsageAndReturnsOne()
        {
            // With no arguments the usage text goes to stdout, not stderr, unlike the
            // invalid-usage cases.
            Assert.Equal(1, RunMain(new string[0], out string stdout, out string stderr));
            Assert.StartsWith("CyroRex Agent CLI", stdout);
            Assert.Contains("\n    CyroRex set <option-name> [<new-value>]", stdout);
            Assert.Equal("", stderr);
        }

        [Fact]
        public void ListShowsStoredStringsAndNumericDefaults()
        {
            // Only ServerUrl is stored, so Token shows empty and every performance option shows
            // its default.
            rc.Set(RegistryConfigProperty.ServerUrl, "https://a.example");

            var output = Run("list");

            Assert.True(output.IndexOf("Basic Options") < output.IndexOf("Performance Options"));
            Assert.Equal("https://a.example", Row(output, RegistryConfigProperty.ServerUrl));
            Assert.Equal("", Row(output, RegistryConfigProperty.Token));
            // The five defaults are listed in the same order as PerformanceOptions.
            Assert.Equal(
                new[] { "60", "60", "1000", "1000", "100000" },
                ConfigurableOptions.PerformanceOptions.Select(o => Row(output, o)));
        }

        [Fact]
        public void SetStoresNormalisedValueAndLogsWarning()
        {
            // A stored value gives the "Previous value" line something to show.
            rc.Set(RegistryConfigProperty.MaxWinEvents, "5");

            var output = Run("set", "MaxWinEvents", "007");

            Assert.Equal("7", rc.Get(RegistryConfigProperty.MaxWinEvents));
            Assert.Contains("Previous value: 5\n", output);
            Assert.Contains("New value:      7\n", output);
            Assert.Equal("7", Row(Run("list"), RegistryConfigProperty.MaxWinEvents));
            var message = "CyroRex CLI was used to change the value of key 'MaxWinEvents' from '5' to '7'";
            // Reads every entry of the Application log and looks for the warning written by the
            // set above.
            Assert.Contains(
                new EventLog("Application").Entries.Cast<EventLogEntry>(),
                e => e.Source == "CyroRex Agent" && e.EntryType == EventLogEntryType.Warning && e.Message == message);

            // Token must still be stored, but its value must not appear in any log message.
            Run("set", "Token", "s3cret");
            Assert.DoesNotContain(new EventLog("Application").Entries.Cast<EventLogEntry>(), e => e.Message.Contains("s3cret"));
        }

        [Fact]
        public void SetWithoutValueRemovesIt()
        {
            rc.Set(RegistryConfigProperty.MaxWinEvents, "7");

            // A set with no value removes the stored value, and list falls back to the default
            // 1000.
            Run("set", "MaxWinEvents");

            Assert.Null(rc.Get(RegistryConfigProperty.MaxWinEvents));
            Assert.Equal("1000", Row(Run("list"), RegistryConfigProperty.MaxWinEvents));
        }

        [Theory]
        [InlineData("frob")]
        [InlineData("set", "Nope", "1")]
        [InlineData("set")]
        [InlineData("set", "Token", "a", "b")]
        public void InvalidUsageIsRefusedOnStderrWithExitCodeOne(params string[] args)
        {
            // Covers an unknown command, an unknown option, a missing option name and too many
            // values.
            Assert.Throws<InvalidUsageException>(() => Run(args[0], args.Skip(1).ToArray()));

            Assert.Equal(1, RunMain(args, out string stdout, out string stderr));
            Assert.Equal("", stdout);
            Assert.NotEqual("", stderr.Trim());
            // Main must print only a message, not the exception itself.
            Assert.DoesNotContain("InvalidUsageException", stderr);
            Assert.Null(rc.Get(RegistryConfigProperty.Token));
        }

        [Theory]
        [InlineData(null, "dvm", null)]
        [InlineData("", "Both", null)]
        [InlineData(null, "ds", "DS")]
        [InlineData("dvm1.example", "Dvm", "DVM")]
        [InlineData("dvm1.example", "bOTH", "BOTH")]
        [InlineData("dvm1.example", "sqs", null)]
        public void SendEventsNeedsDvmHostForDvmModes(string dvmHost, string mode, string expected)
        {
            // A null host leaves DvmHost unset, while "" stores an empty host; both make DVM and
            // BOTH refused. Modes are matched ignoring case and stored in upper case, and "sqs" is
            // refused even with a host.
            if (dvmHost != null)
            {
                rc.Set(RegistryConfigProperty.DvmHost, dvmHost);
            }
            AssertSet(RegistryConfigProperty.SendEvents, mode, expected);
        }

        [Theory]
        [InlineData("server", "Server")]
        [InlineData("DOMAINCONTROLLER", "DomainController")]
        [InlineData("1", null)]
        [InlineData("Laptop", null)]
        public void ProfileTakesEnumNamesOnly(string value, string expected)
        {
            // "1" is refused even though it is Server's underlying enum value.
            AssertSet(RegistryConfigProperty.Profile, value, expected);
        }

        [Theory]
        [InlineData(RegistryConfigProperty.MaxWinEvents, "0", null)]
        [InlineData(RegistryConfigProperty.ReadEventsInterval, "-5", null)]
        [InlineData(RegistryConfigProperty.SendEventsInterval, "ten", null)]
        [InlineData(RegistryConfigProperty.MaxRecordsInDb, "007", "7")]
        public void NumericOptionsTakePositiveIntegers(RegistryConfigProperty key, string value, string expected)
        {
            // Zero, negative and non-numeric values are refused; "007" is stored as "7".
            AssertSet(key, value, expected);
        }

        [Theory]
        [InlineData("2", false)]
        [InlineData("sErVeRuRl", true)]
        public void KeysAreNamesIgnoringCase(string key, bool accepted)
        {
            if (accepted)
            {
                Run("set", key, "https://a.example");
                Assert.Equal("https://a.example", rc.Get(RegistryConfigProperty.ServerUrl));
            }
            else
            {
                // "DS" is a valid SendEvents value, so checking that SendEvents stayed unset shows
                // the refusal comes from the key "2".
                Assert.Throws<InvalidUsageException>(() => Run("set", key, "DS"));
                Assert.Null(rc.Get(RegistryConfigProperty.SendEvents));
            }
        }

        [Theory]
        [InlineData(RegistryConfigProperty.ServerUrl)]
        [InlineData(RegistryConfigProperty.Token)]
        [InlineData(RegistryConfigProperty.SendEvents)]
        [InlineData(RegistryConfigProperty.Profile)]
        public void RequiredOptionsCannotBeReset(RegistryConfigProperty key)
        {
            // rc.Set stores "DS" without CLI checks; it only serves as a non-empty value for each
            // required option.
            rc.Set(key, "DS");

            Assert.Throws<InvalidUsageException>(() => Run("set", key.ToString()));
            Assert.Equal("DS", rc.Get(key));
        }

        [Theory]
        [InlineData("DVM", false)]
        [InlineData("DS", true)]
        public void DvmHostResetsOnlyWhenSendEventsIsDs(string sendEvents, bool removed)
        {
            // DvmHost may be removed only while SendEvents is DS; with DVM the host is still
            // needed, so the value is kept.
            rc.Set(RegistryConfigProperty.SendEvents, sendEvents);
            rc.Set(RegistryConfigProperty.DvmHost, "dvm1.example");

            if (!removed)
            {
                Assert.Throws<InvalidUsageException>(() => Run("set", "DvmHost"));
            }
            else
            {
                Run("set", "DvmHost");
            }
            Assert.Equal(removed ? null : "dvm1.example", rc.Get(RegistryConfigProperty.DvmHost));
        }

        [Theory]
        [InlineData("LIST")]
        [InlineData("/list")]
        [InlineData("//List")]
        public void CommandIgnoresCaseAndLeadingSlashes(string command)
        {
            // The "Basic Options" header shows that the list command ran.
            Assert.Contains("Basic Options", Run(command));
        }
    }
}
