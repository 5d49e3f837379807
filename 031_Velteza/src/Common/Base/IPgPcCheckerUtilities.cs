namespace Velteza.Common.Base
{
    /// <summary>
    /// What a PG/PC interface check needs from its host: where the driver setup lies, which version
    /// is required, and how the user is asked and told about its installation.
    /// </summary>
    public interface IPgPcCheckerUtilities
    {
        /// <summary>
        /// The lowest driver version accepted.
        /// </summary>
        string PGPCLowestVersion { get; }

        /// <summary>
        /// The folder searched for the driver setup file.
        /// </summary>
        string PathToPGPCDirectory { get; }

        /// <summary>
        /// The installer program.
        /// </summary>
        string PathToPGPCInstallPath { get; }

        /// <summary>
        /// Text that the name of the setup file contains.
        /// </summary>
        string PGPCNameContains { get; }

        /// <summary>
        /// Asks whether the registry keys may be installed.
        /// </summary>
        Result AskForRegKeyInstallation();

        /// <summary>
        /// Asks whether the driver may be installed.
        /// </summary>
        Result AskForInstallation();

        /// <summary>
        /// Tells that the registry keys were not allowed to be installed.
        /// </summary>
        void PgPcRegKeyNotAllowedToInstall();

        /// <summary>
        /// Tells that the driver was not allowed to be installed.
        /// </summary>
        void PgPcNotAllowedToInstall();

        /// <summary>
        /// Tells that the driver is not (properly) installed.
        /// </summary>
        void PgPcIsNotInstalled();

        /// <summary>
        /// Tells that the driver setup file is missing.
        /// </summary>
        void PgPcInstallationFileMissing();
    }
}
