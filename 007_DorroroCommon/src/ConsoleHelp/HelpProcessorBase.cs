/*
 * Reads a console help request and prints either a sorted list of all commands or the help of one
 * command, taking the command list from a subclass through GetCommands. ProcessLine stores the
 * cmdHelp flag in isCmdHelp before any output, and every later step reads it to choose plain keys,
 * such as Help, or dashed keys, such as --Help. Lines that do not begin with help or --help are
 * ignored.
 */
namespace Dorroro.Common.ConsoleHelp
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Domain;
    using Properties;

    public abstract class HelpProcessorBase
    {
        /// <summary>
        /// Set by each ProcessLine call that passes the prefix check; the private writers read it,
        /// so they rely on ProcessLine running first.
        /// </summary>
        protected bool isCmdHelp;

        protected abstract IList<ICommandHelp> GetCommands();

        public void ProcessLine(string line, bool cmdHelp)
        {
            // The prefix check ignores case but runs before trimming, so a line with leading
            // spaces, such as "  help", is ignored, while "helpme" passes and gets the general
            // help.
            if (string.IsNullOrWhiteSpace(line)
                || (!line.StartsWith("help", StringComparison.OrdinalIgnoreCase) && !line.StartsWith("--help", StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            isCmdHelp = cmdHelp;
            // Empty entries are dropped, so "help  --scan" becomes two words, "help" and "--scan".
            var helpArguments = line.Trim().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            // Help coammand without specification
            if (helpArguments.Length == 1)
            {
                WriteGeneralHelp();
                return;
            }

            // Command specific help
            string helpLine = String.Join(" ", helpArguments.Skip(1));
            // The words after the first are rejoined with single spaces, so "help ip config" looks
            // up the key "ip config".
            WriteCommandSpecificHelp(helpLine);
        }

        private void WriteGeneralHelp()
        {
            ConsoleUtils.WriteHeader(Resources.Msg_HelpProcessor_Usage_Header);
            ConsoleUtils.WriteText(string.Format(Resources.Msg_HelpProcessor_GetHelpOfCommand, GetHelpCommand()));
            ConsoleUtils.WriteHeader(Resources.Msg_HelpProcessor_AvailableCommands);
            var commands = GetCommands();
            // Sorted by the key as shown, so the order follows the mode chosen by isCmdHelp.
            foreach (var command in commands.OrderBy(c => c.GetKey(isCmdHelp)))
            {
                ConsoleUtils.WriteInfoLine(command.GetKey(isCmdHelp), command.Info);
            }

            ConsoleUtils.WriteHeader(string.Format(Resources.Msg_HelpProcessor_UseCommandForMoreHelp,GetHelpCommand()));
            ConsoleUtils.WriteNewLine();
        }

        private void WriteCommandSpecificHelp(string commandString)
        {
            // Only a leading double dash is stripped, so "--scan" and "Scan" find the same
            // command, but "-scan" does not.
            if (commandString.StartsWith("--"))
            {
                commandString = commandString.Substring(2);
            }

            var commands = GetCommands();
            var commandHelp = commands.FirstOrDefault(c => c.Key.Equals(commandString, StringComparison.OrdinalIgnoreCase));
            if (commandHelp == null)
            {
                ConsoleUtils.WriteNewLine();
                ConsoleUtils.WriteText(string.Format(Resources.Msg_HelpProcessor_CommandNotFound, commandString,GetHelpCommand()));
                ConsoleUtils.WriteNewLine();
                return;
            }

            ConsoleUtils.WriteHeader(commandHelp.ExtraInfo);
            ConsoleUtils.WriteHeader(Resources.Msg_HelpProcessor_Usage_Header);
            commandHelp.WriteUsage(isCmdHelp);
            ConsoleUtils.WriteNewLine();
        }

        private string GetHelpCommand()
        {
            if (!isCmdHelp)
            {
                return "Help";
            }

            return "--Help";
        }
    }


}
