namespace Dorroro.Common.ConsoleHelp.Domain
{
    /// <summary>
    /// HelpProcessorBase shows and sorts commands by GetKey, but matches command-specific help
    /// against the bare Key, ignoring case.
    /// </summary>
    public interface ICommandHelp
    {
        /// <summary>
        /// Gets the key to trigger the assigned command.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets a short info about the command.
        /// </summary>
        string Info { get; }

        /// <summary>
        /// Gets an additional info about the command.
        /// </summary>
        string ExtraInfo { get; }

        /// <summary>
        /// Gets the keyassigned to this command based on the cmdHelp parameter.
        /// </summary>
        /// <param name="cmdHelp">Signal to use special syntax like dashed.</param>
        /// <returns>A string as key.</returns>
        string GetKey(bool cmdHelp);

        /// <summary>
        /// Writes the usage of the command to the console.
        /// </summary>
        /// <param name="cmdHelp">Signal to use special syntax like dashed.</param>
        void WriteUsage(bool cmdHelp);
    }
}
