/*
 * Checks through the OMS session manager whether PG/PC is installed in an accepted version. When
 * it is not, it finds an installer file under the application's Misc folder, asks the user in
 * message boxes and starts an elevated helper executable to install it or to add registry keys.
 * Every step returns a Result, and the public methods chain the steps with OnSuccess and
 * OnFailure, so each dialog or installer run depends on the previous outcome. CheckPGPCPath stores
 * the found file in pathToPGPC, which PGPCInstallArgs reads, so the path lookup must run before
 * the installer starts with those arguments.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Dorroro.Gui.Common.Services;
using Velteza.UI.Common.Services;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Oms.Managers;

namespace Dorroro.IoCheckerApplication
{
    class DorroroPGPCChecker
    {
        private static readonly string PathToPGPCDirectory = System.IO.Path.Combine(DorroroPath.DorroroAppPath, "Misc", "PC-IDENTIFIER");
        private static readonly string PathToPGPCInstallPath = System.IO.Path.Combine(DorroroPath.DorroroAppPath, "Libs", "Dorroro.PGPCInstall.exe");
        private static readonly string PGPCNameContains = "PC_IDENTIFIER";
        private IMessageBoxService messageBoxService;
        private OmsSessionManager omsSessionManager;
        /// <summary>
        /// Stays empty until CheckPGPCPath finds a matching file; it is the only link between the
        /// path lookup and the install arguments.
        /// </summary>
        private string pathToPGPC = string.Empty;


        public DorroroPGPCChecker(IMessageBoxService messageBoxService, OmsSessionManager omsSessionManager)
        {
            this.messageBoxService = messageBoxService;
            this.omsSessionManager = omsSessionManager;
        }

        /// <summary>
        /// Runs in up to three passes. The first calls CheckPGPCPath when PG/PC is missing or has
        /// the wrong version. The install chain runs only if that pass reports success. The last
        /// pass always re-queries availability, so the returned Result reflects the state after any
        /// installer run, not the user's answers.
        /// </summary>
        public Result CheckPGPCInstall()
        {
            var result = IsCorrectPgPcAvailable()
                .OnFailure(() => CheckPGPCPath());

            if (result.IsSuccess)
            {
                // If PG/PC is still not usable, the file is located again, the user confirms and
                // the installer runs. Any failure in that chain ends in the not-allowed message.
                result = IsCorrectPgPcAvailable()
                    .OnFailure(() => CheckPGPCPath()
                        .OnSuccess(() => AskForInstallation()
                            .OnSuccess(() => RunPgPcInstaller(PGPCInstallArgs))))
                    .OnFailure(() => PgPcNotAllowedToInstall());
            }

            if (result.IsFailure)
                return result;

            // Re-checked here rather than trusting the installer's exit code, because an installer
            // can exit with 0 and still leave PG/PC missing or at the wrong version.
            return IsCorrectPgPcAvailable().OnFailure(() => PgPcIsNotInstalled());
        }


        /// <summary>
        /// Offers the registry keys only when a correct PG/PC is already present. Otherwise it
        /// returns the availability failure without showing a message. A rejected prompt or a
        /// failed installer run both end in the same not-allowed error.
        /// </summary>
        public Result InstallPGPCRegKey()
        {
            var result = IsCorrectPgPcAvailable();

            if (result.IsSuccess) {
                return AskForRegKeyInstallation()
                  .OnSuccess(() => RunPgPcInstaller(PGPCRegKeysInstallArgs))
                    .OnFailure(() => PgPcRegKeyNotAllowedToInstall());
            }
            return result;
        }

        private void PgPcRegKeyInstalled()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyInstalled;
            messageBoxService.ShowError(caption, message);
        }

        private void PgPcRegKeyNotAllowedToInstall()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotAllowedToBeInstalled;
            messageBoxService.ShowError(caption, message);
        }

        private Result AskForRegKeyInstallation()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalled;
            var okButton = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ActivateButton;
            var cancelButton = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_CancelButton;

            // Every answer other than OK counts as a rejection, including closing the dialog.
            if (messageBoxService.ShowConfirmation(caption, message, okButton, cancelButton, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return Result.Fail("Installation of PGPC was rejected!");

            return Result.Ok();
        }

        /// <summary>
        /// A computed property, so the quoted path is read at call time. Evaluated before
        /// CheckPGPCPath succeeds, it yields an empty quoted argument.
        /// </summary>
        private string PGPCInstallArgs => $"-addRegKeys -installPGPC \"{pathToPGPC}\"";
        private string PGPCRegKeysInstallArgs => $"-addRegKeys";

        #region Installation checks
        private Result IsCorrectPgPcAvailable()
        {
            // Short-circuits: the version is queried only when the install check passes. The
            // specific failure message is replaced by a single generic one.
            if (IsPgPcInstalled().IsFailure || IsPgPcCorrectVersion().IsFailure)
                return Result.Fail("PG/PC is not installed!");

            return Result.Ok();
        }

        private Result IsPgPcInstalled()
        {
            if (omsSessionManager.IsPGPCInstalled().IsFailure)
                return Result.Fail("PG/PC is not installed!");

            return Result.Ok();
        }

        private Result IsPgPcCorrectVersion()
        {
            var isCorrectVersion = omsSessionManager.IsPGPCCorrectVersion();
            // A failed query and a successful query that returns false are treated the same.
            if (isCorrectVersion.IsFailure || !isCorrectVersion.Value)
                return Result.Fail("PG/PC is not correct version!");

            return Result.Ok();
        }
        #endregion

        private Result CheckPGPCPath()
        {
            // Takes the first entry, in the order GetFiles returns, whose full path contains the
            // marker. The match is case-sensitive. When nothing matches, FirstOrDefault yields
            // null.
            var foundPath = Directory.GetFiles(PathToPGPCDirectory).FirstOrDefault(p => p.Contains(PGPCNameContains));
            if (!string.IsNullOrEmpty(foundPath))
            {
                pathToPGPC = foundPath;
                return Result.Ok();
            }
            // The user sees the missing-file error here, so callers chaining on this failure
            // should not show a second message for it.
            PgPcInstallationFileMissing();
            return Result.Fail($"PG/PC was not found under path \"{PathToPGPCDirectory}\"");
        }

        #region Installation
        private Result RunPgPcInstaller(string args)
        {
            try
            {
                // Verb "runas" takes effect only with UseShellExecute set to true, which requests
                // elevation. Shell execution also requires all redirections to stay off.
                var pgPcProcessInfo = new ProcessStartInfo(PathToPGPCInstallPath)
                {
                    CreateNoWindow = true,
                    Verb = "runas", //Run as admin
                    UseShellExecute = true,
                    ErrorDialog = false,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    RedirectStandardOutput = false,
                    Arguments = args
                };
                using (var process = new Process())
                {
                    process.StartInfo = pgPcProcessInfo;
                    process.Start();
                    // Blocks the calling thread until the helper exits. Any non-zero exit code is
                    // reported as a cancelled installation.
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        return Result.Fail("Installation was canceled!");
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Should trigger when user clicks "No" when asked if he is sure he wants to install PGPC, and the process will not start.
                return Result.Fail("Installation was canceled!");
            }

            return Result.Ok();
        }
        #endregion

        #region Messages
        private Result AskForInstallation()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalled;
            var okButton = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_InstallButton;
            var cancelButton = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_CancelButton;

            // Same rule as the registry prompt: only OK lets the installation continue.
            if (messageBoxService.ShowConfirmation(caption, message, okButton, cancelButton, MessageBoxImage.Warning) != MessageBoxResult.OK)
                return Result.Fail("Installation of PGPC was rejected!");

            return Result.Ok();
        }

        private void PgPcNotAllowedToInstall()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotAllowedToBeInstalled;
            messageBoxService.ShowError(caption, message);
        }

        private void PgPcIsNotInstalled()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotProperlyInstalled;
            messageBoxService.ShowError(caption, message);
        }

        /// <summary>
        /// Shown from CheckPGPCPath whenever no installer file matches, before its failed Result is
        /// returned.
        /// </summary>
        private void PgPcInstallationFileMissing()
        {
            var caption = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var message = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCInstallationFileMissing;
            messageBoxService.ShowError(caption, message);
        }
        #endregion
    }
}
