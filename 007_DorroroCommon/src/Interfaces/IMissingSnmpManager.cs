namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles the check for the PG/PC interface
    /// </summary>
    public interface IMissingSnmpManager
    {
        /// <summary>
        /// Checks if a PG/PC interface is available
        /// </summary>
        bool IsPgPcAvailable { get; }

        /// <summary>
        /// Installs the PG/PC interface
        /// </summary>
        void InstallPgPc();

        /// <summary>
        /// Shows a warning dialog to inform the user that he can continue without the PG/PC interface
        /// </summary>
        void AskToInstallPgPc();
    }
}
