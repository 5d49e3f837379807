using System;
using System.Collections.Generic;
using System.IO;
using Dorroro.Common.ConsoleHelp;
using Dorroro.Common.ConsoleHelp.Domain;
using Xunit;

namespace Dorroro.Tests.Common
{
    /// <summary>
    /// Drives HelpProcessorBase through a two-command subclass and checks only what it writes to
    /// the console.
    /// </summary>
    public class HelpProcessorTests
    {
        [Fact]
        public void HelpListsCommandsNamesOneOrSaysItIsUnknown()
        {
            var processor = new Processor();

            // Plain "help" gives the list with each command's Info.
            var general = Run(() => processor.ProcessLine("help", false));
            // With the flag set, the key is matched regardless of case ("SCAN" finds "scan") and
            // the ExtraInfo text is printed.
            var dashed = Run(() => processor.ProcessLine("--help --SCAN", true));
            // The extra spaces are collapsed, so the unknown name is reported as 'ping now'.
            var unknown = Run(() => processor.ProcessLine("help   ping  now", false));
            // A line that is not a help request writes nothing at all.
            var other = Run(() => processor.ProcessLine("scan", false));

            Assert.Contains("Available commands:", general);
            // GetCommands returns scan before reset, so this passes only if the list is sorted.
            Assert.True(general.IndexOf("reset", StringComparison.Ordinal) < general.IndexOf("scan", StringComparison.Ordinal));
            Assert.Contains("Scans the network.", general);
            Assert.Contains("Scans the network for devices.", dashed);
            Assert.Contains("--scan", dashed);
            Assert.Contains("Command 'ping now' not found. Type 'Help'", unknown);
            Assert.Equal(string.Empty, other);
        }

        /// <summary>
        /// Console.Out is process-wide; the finally restores it even when the action throws, so
        /// later output does not go into this writer.
        /// </summary>
        private static string Run(Action action)
        {
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }

            return writer.ToString();
        }

        private class Processor : HelpProcessorBase
        {
            protected override IList<ICommandHelp> GetCommands()
            {
                return new List<ICommandHelp> { new Command("scan", "Scans the network.", "Scans the network for devices."), new Command("reset", "Resets a device.", null) };
            }
        }

        private class Command : HelpBase
        {
            private readonly string extraInfo;

            public Command(string key, string info, string extraInfo)
            {
                Key = key;
                Info = info;
                this.extraInfo = extraInfo;
            }

            public override string Key { get; }

            public override string Info { get; }

            /// <summary>
            /// With no extra text, the base ExtraInfo is used, as for "reset".
            /// </summary>
            public override string ExtraInfo => extraInfo ?? base.ExtraInfo;
        }
    }
}
