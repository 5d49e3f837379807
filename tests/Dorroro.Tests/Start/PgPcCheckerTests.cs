using System.Collections.Generic;
using System.IO;
using Velteza.Common.Base;
using Velteza.Core.S7Dos;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The PG/PC interface check the core registers: with the S7 online services stand-in no driver
    /// is installed, so the check fails and an installation is offered and refused or stopped.
    /// </summary>
    public class PgPcCheckerTests
    {
        /// <summary>
        /// This fake records every prompt and notice in call order. Consent decides the answer to
        /// both prompts.
        /// </summary>
        private class Utilities : IPgPcCheckerUtilities
        {
            public List<string> Calls { get; } = new List<string>();

            public bool Consent { get; set; }

            public string PGPCLowestVersion => "09.03.04.00_01.01.00.37";

            /// <summary>
            /// A random folder under the temp path does not exist, so no setup file can be found
            /// there.
            /// </summary>
            public string PathToPGPCDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "no-pgpc-" + Path.GetRandomFileName());

            public string PathToPGPCInstallPath => Path.Combine(PathToPGPCDirectory, "install.exe");

            public string PGPCNameContains => "PC-IDENTIFIER.zip";

            public Result AskForRegKeyInstallation()
            {
                Calls.Add(nameof(AskForRegKeyInstallation));
                return Consent ? Result.Ok() : Result.Fail("no");
            }

            public Result AskForInstallation()
            {
                Calls.Add(nameof(AskForInstallation));
                return Consent ? Result.Ok() : Result.Fail("no");
            }

            public void PgPcRegKeyNotAllowedToInstall() => Calls.Add(nameof(PgPcRegKeyNotAllowedToInstall));

            public void PgPcNotAllowedToInstall() => Calls.Add(nameof(PgPcNotAllowedToInstall));

            public void PgPcIsNotInstalled() => Calls.Add(nameof(PgPcIsNotInstalled));

            public void PgPcInstallationFileMissing() => Calls.Add(nameof(PgPcInstallationFileMissing));
        }

        [Fact]
        public void MissingDriverNeedsSetupAndARefusedInstallationFails()
        {
            var utilities = new Utilities();
            var checker = new PgPcChecker<Utilities>(utilities);

            // Neither IsCorrectPgPcAvailable nor IsPGPCSetupNeeded prompts the user, since Calls
            // below holds only the install prompts.
            Assert.True(checker.IsCorrectPgPcAvailable().IsFailure);
            Assert.True(checker.IsPGPCSetupNeeded().IsSuccess);
            Assert.True(checker.CheckPGPCInstall(string.Empty).IsFailure);
            Assert.Equal(new[] { "AskForInstallation", "PgPcNotAllowedToInstall" }, utilities.Calls);
        }

        [Fact]
        public void ConsentWithoutSetupFileReportsTheMissingFile()
        {
            var utilities = new Utilities { Consent = true };

            Assert.True(new PgPcChecker<Utilities>(utilities).CheckPGPCInstall(string.Empty).IsFailure);
            // With consent, the checker looks for the setup file and reports it missing instead of
            // refusing.
            Assert.Equal(new[] { "AskForInstallation", "PgPcInstallationFileMissing" }, utilities.Calls);
        }

        [Fact]
        public void DriverVersionsCompareByTheirNumberedParts()
        {
            // Parts compare as numbers from the left: the fourth part decides here, 05 against 04.
            Assert.True(PgPcChecker<Utilities>.CompareVersions("09.03.05.00_01.01.00.01", "09.03.04.00_01.01.00.37") > 0);
            // As numbers 9 < 37, although as text "9" sorts after "37".
            Assert.True(PgPcChecker<Utilities>.CompareVersions("09.03.04.00_01.01.00.9", "09.03.04.00_01.01.00.37") < 0);
            // Leading zeros are ignored, and a missing trailing part equals 00.
            Assert.Equal(0, PgPcChecker<Utilities>.CompareVersions("9.3.4", "09.03.04.00"));
        }
    }
}
