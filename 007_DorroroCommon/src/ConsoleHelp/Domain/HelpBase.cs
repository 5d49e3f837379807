namespace Dorroro.Common.ConsoleHelp.Domain
{
    /// <summary>
    /// Base class for Commands.
    /// </summary>
    public abstract class HelpBase : ICommandHelp
    {
        /// <summary>
        /// Gets the key to trigger the assigned command.
        /// </summary>
        public abstract string Key { get; }

        /// <summary>
        /// Gets a short info about the command.
        /// </summary>
        public abstract string Info { get; }

        /// <summary>
        /// Gets an additional info about the command.
        /// </summary>
        public virtual string ExtraInfo
        {
            // Defaults to Info, so a command without its own extra text shows its short info as
            // the header of its specific help.
            get { return Info; }
        }

        /// <summary>
        /// Writes the usage of the command to the console.
        /// </summary>
        /// <param name="cmdHelp">Signal to use special syntax like dashed.</param>
        public virtual void WriteUsage(bool cmdHelp)
        {
            // The default usage is just the key in the requested syntax; override this to list
            // arguments.
            ConsoleUtils.WriteText(GetKey(cmdHelp));
        }

        /// <summary>
        /// Gets the keyassigned to this command based on the cmdHelp parameter.
        /// </summary>
        /// <param name="cmdHelp">Signal to use special syntax like dashed.</param>
        /// <returns>A string as key.</returns>
        public virtual string GetKey(bool cmdHelp)
        {
            if (!cmdHelp)
            {
                return Key;
            }

            // With cmdHelp, a Key of "scan" becomes "--scan"; without it, the key is returned
            // unchanged.
            return "--" + Key;
        }

        /// <summary>
        /// Gets the key assigned to this command based on the cmdHelp parameter.
        /// </summary>
        /// <param name="cmdHelp">Signal to use special syntax like dashed.</param>
        /// <returns>A string as key.</returns>
        public virtual string GetShortKey(bool cmdHelp)
        {
            if (!cmdHelp)
            {
                return Key;
            }

            // Single-dash form, so "scan" becomes "-scan". This method is not part of
            // ICommandHelp.
            return "-" + Key;
        }
    }
}
