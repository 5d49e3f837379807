using Velteza.Common.Base;

namespace Velteza.Common.Interfaces
{
    /// <summary>
    /// Checks that the PG/PC interface driver is installed in a supported version and installs it
    /// with the user's consent; <typeparamref name="T"/> supplies paths, versions and the user dialogs.
    /// </summary>
    public interface IPgPcChecker<T> where T : IPgPcCheckerUtilities
    {
        /// <summary>
        /// Succeeds when the driver is installed in a supported version.
        /// </summary>
        Result IsCorrectPgPcAvailable();

        /// <summary>
        /// Succeeds when the driver still has to be set up (missing or too old).
        /// </summary>
        Result IsPGPCSetupNeeded();

        /// <summary>
        /// Looks for the driver setup file; with <paramref name="forcePgPcInstallation"/> a missing file is reported to the user.
        /// </summary>
        Result CheckPGPCPath(bool forcePgPcInstallation);

        /// <summary>
        /// Makes sure the driver is installed, offering its installation; <paramref name="additionalArguments"/> are passed to the installer.
        /// </summary>
        Result CheckPGPCInstall(string additionalArguments);

        /// <summary>
        /// Installs the driver's registry keys with the user's consent; <paramref name="additionalArguments"/> are passed to the installer.
        /// </summary>
        Result InstallPGPCRegKey(string additionalArguments);
    }
}
