using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.Oms;

namespace Velteza.Core.S7Dos
{
    /// <summary>
    /// Checks the PG/PC interface driver of the S7 online services against the lowest version the
    /// host accepts and installs it with the user's consent; <typeparamref name="T"/> gives the paths,
    /// the version and the dialogs.
    /// </summary>
    public class PgPcChecker<T> : IPgPcChecker<T> where T : IPgPcCheckerUtilities
    {
        private readonly T utilities;

        public PgPcChecker(T utilities)
        {
            this.utilities = utilities;
        }

        public Result IsCorrectPgPcAvailable()
        {
            var installedVersion = S7OnlineServices.InstalledPgPcVersion;
            if (string.IsNullOrEmpty(installedVersion))
            {
                return Result.Fail("The PG/PC interface is not installed.");
            }

            // Equal versions pass; only an older installed version fails.
            if (CompareVersions(installedVersion, utilities.PGPCLowestVersion) < 0)
            {
                return Result.Fail("The PG/PC interface " + installedVersion + " is older than " + utilities.PGPCLowestVersion + ".");
            }

            return Result.Ok();
        }

        public Result IsPGPCSetupNeeded()
        {
            // Inverted: Ok means setup is needed, and Fail means a fitting version is already
            // installed.
            return IsCorrectPgPcAvailable().IsSuccess ? Result.Fail("The PG/PC interface is installed.") : Result.Ok();
        }

        public Result CheckPGPCPath(bool forcePgPcInstallation)
        {
            // forcePgPcInstallation only decides whether the missing-file dialog is shown; the
            // result is the same either way.
            return FindSetupFile(forcePgPcInstallation).IsSuccess ? Result.Ok() : Result.Fail("The PG/PC interface setup file is missing.");
        }

        public Result CheckPGPCInstall(string additionalArguments)
        {
            // Nothing is asked or run when a fitting version is already installed.
            if (IsCorrectPgPcAvailable().IsSuccess)
            {
                return Result.Ok();
            }

            if (utilities.AskForInstallation().IsFailure)
            {
                utilities.PgPcNotAllowedToInstall();
                return Result.Fail("Installation of the PG/PC interface was rejected.");
            }

            // The missing-file dialog is always shown here, since the user has agreed to install.
            var setupFile = FindSetupFile(true);
            if (setupFile.IsFailure)
            {
                return setupFile;
            }

            // The setup path is quoted so that a path with spaces stays one argument. A zero exit
            // code alone is not enough: the installed version is read again.
            var install = RunInstaller("\"" + setupFile.Value + "\" " + additionalArguments);
            if (install.IsFailure || IsCorrectPgPcAvailable().IsFailure)
            {
                utilities.PgPcIsNotInstalled();
                return Result.Fail("The PG/PC interface is not installed.");
            }

            return Result.Ok();
        }

        public Result InstallPGPCRegKey(string additionalArguments)
        {
            if (utilities.AskForRegKeyInstallation().IsFailure)
            {
                utilities.PgPcRegKeyNotAllowedToInstall();
                return Result.Fail("Installation of the PG/PC registry keys was rejected.");
            }

            // The installed version is not checked here; only consent and the installer's presence
            // are.
            return RunInstaller("/regkey " + additionalArguments);
        }

        /// <summary>
        /// Compares two driver versions part by part ("09.03.04.00_01.01.00.37": numbers between
        /// dots and underscores); a missing part counts as 0.
        /// </summary>
        public static int CompareVersions(string left, string right)
        {
            var leftParts = SplitVersion(left);
            var rightParts = SplitVersion(right);
            for (var i = 0; i < Math.Max(leftParts.Length, rightParts.Length); i++)
            {
                var l = i < leftParts.Length ? leftParts[i] : 0;
                var r = i < rightParts.Length ? rightParts[i] : 0;
                if (l != r)
                {
                    return l.CompareTo(r);
                }
            }

            return 0;
        }

        private static int[] SplitVersion(string version)
        {
            // A part that is not a number counts as 0, and an empty string gives no parts. Empty
            // entries such as those from ".." are dropped, which moves the later parts forward.
            return version.Split(new[] { '.', '_' }, StringSplitOptions.RemoveEmptyEntries)
                          .Select(p => int.TryParse(p, out var number) ? number : 0)
                          .ToArray();
        }

        private Result<string> FindSetupFile(bool reportMissing)
        {
            // Takes the first file whose name contains PGPCNameContains, case-sensitively. With
            // several matches, the Directory.GetFiles order decides which one is used.
            var setupFile = Directory.Exists(utilities.PathToPGPCDirectory)
                ? Directory.GetFiles(utilities.PathToPGPCDirectory).FirstOrDefault(p => Path.GetFileName(p).Contains(utilities.PGPCNameContains))
                : null;
            if (setupFile == null)
            {
                if (reportMissing)
                {
                    utilities.PgPcInstallationFileMissing();
                }

                return Result.Fail<string>("The PG/PC interface setup file is missing in " + utilities.PathToPGPCDirectory + ".");
            }

            return Result.Ok(setupFile);
        }

        private Result RunInstaller(string arguments)
        {
            if (!File.Exists(utilities.PathToPGPCInstallPath))
            {
                return Result.Fail("The PG/PC installer " + utilities.PathToPGPCInstallPath + " is missing.");
            }

            // The runas verb with shell execute asks for elevation. The call blocks until the
            // installer exits.
            using (var process = Process.Start(new ProcessStartInfo(utilities.PathToPGPCInstallPath, arguments) { UseShellExecute = true, Verb = "runas" }))
            {
                process.WaitForExit();
                return process.ExitCode == 0 ? Result.Ok() : Result.Fail("The PG/PC installer ended with code " + process.ExitCode + ".");
            }
        }
    }

    /// <summary>
    /// The PG/PC checker of a host that hands its utilities over directly.
    /// </summary>
    public interface IPgPcChecker : IPgPcChecker<IPgPcCheckerUtilities>
    {
    }

    /// <summary>
    /// The PG/PC checker for utilities given at construction.
    /// </summary>
    public class PgPcChecker : PgPcChecker<IPgPcCheckerUtilities>, IPgPcChecker
    {
        public PgPcChecker(IPgPcCheckerUtilities utilities)
            : base(utilities)
        {
        }
    }
}
