/*
 * Shows the PG/PC installation, registry key and service prompts through an injected message box
 * service, using localized resource strings for titles, messages and button labels. The Ask*
 * methods show a two-button confirmation and turn the answer into a Result. Any answer other than
 * OK becomes a failure with a fixed English message, so cancelling or closing the box counts as a
 * rejection. The remaining methods only show an error or information box and return nothing. The
 * configuration properties read the matching values from Utilities.DorroroPgPc each time they are
 * accessed.
 */
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;
using System.Windows;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// Shows the prompts and errors for the PG/PC component. The configuration values are passed
    /// through unchanged from Utilities.DorroroPgPc.
    /// </summary>
    public class IoTestPgPcUtilities : Common.Interfaces.IIoTestPgPcUtilities, IPgPcCheckerUtilities
    {
        /// <summary>
        /// Message box service injected through the constructor; every prompt and error in this
        /// class goes through it.
        /// </summary>
        IMessageBoxService messageBoxService;

        /// <summary>
        /// The service is stored as given; no other setup happens, so the class is ready as soon as
        /// it is constructed.
        /// </summary>
        public IoTestPgPcUtilities(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        /// <summary>
        /// Each of these properties is read from Utilities.DorroroPgPc on every access rather than
        /// cached here.
        /// </summary>
        public string PGPCLowestVersion => Utilities.DorroroPgPc.PGPCLowestVersion;
        public string PathToPGPCDirectory => Utilities.DorroroPgPc.PathToPGPCDirectory;
        public string PathToPGPCInstallPath => Utilities.DorroroPgPc.PathToPGPCInstallPath;
        public string PGPCNameContains => Utilities.DorroroPgPc.PGPCNameContains;
        public string OMSLicenseRegKey => Utilities.DorroroPgPc.OMSLicenseRegKey;

        /// <summary>
        /// Shows an error only; the caller decides what to do next.
        /// </summary>
        public void PgPcRegKeyNotAllowedToInstall()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotAllowedToBeInstalled;

            this.messageBoxService.ShowError(title, msg);
        }

        /// <summary>
        /// Asks whether to install the missing registry key, with the install and cancel labels
        /// from resources.
        /// </summary>
        public Result AskForRegKeyInstallation()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalled;
            var install = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_InstallButton;
            var cancel = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_CancelButton;

            var result = this.messageBoxService.ShowConfirmation(title, msg, install, cancel, MessageBoxImage.Exclamation);
            // OK is the result of the first, install-labelled button; every other outcome returns
            // a failed Result.
            if (result != MessageBoxResult.OK)
            {
                return Result.Fail("Installation of PGPC was rejected!");
            }

            return Result.Ok();
        }

        /// <summary>
        /// Same flow as AskForRegKeyInstallation, but uses the PG/PC-not-installed title and
        /// message.
        /// </summary>
        public Result AskForInstallation()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalled;
            var install = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_InstallButton;
            var cancel = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_CancelButton;

            var result = this.messageBoxService.ShowConfirmation(title, msg, install, cancel, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.OK)
            {
                return Result.Fail("Installation of PGPC was rejected!");
            }

            return Result.Ok();
        }

        /// <summary>
        /// Uses the not-installed title together with the invalid-version message, and returns the
        /// same failure text as the install prompt.
        /// </summary>
        public Result AskForReinstallation()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCInvalidVersion;
            var install = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_InstallButton;
            var cancel = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_CancelButton;

            var result = this.messageBoxService.ShowConfirmation(title, msg, install, cancel, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.OK)
            {
                return Result.Fail("Installation of PGPC was rejected!");
            }

            return Result.Ok();
        }

        /// <summary>
        /// Reuses the registry-key title but labels the confirm button "activate" and reports an
        /// activation rejection instead of an installation rejection.
        /// </summary>
        public Result AskForS7DosServiceActivation()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRegKeyNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCServiceNotActivated;
            var activate = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_ActivateButton;
            var cancel = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_CancelButton;

            var result = this.messageBoxService.ShowConfirmation(title, msg, activate, cancel, MessageBoxImage.Exclamation);
            if (result != MessageBoxResult.OK)
            {
                return Result.Fail("Activation of PGPC was rejected!");
            }

            return Result.Ok();
        }

        /// <summary>
        /// Information box only, with no result; nothing here restarts the application.
        /// </summary>
        public void RestartApplicationHint()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCRestartRecommendation;

            this.messageBoxService.ShowInformation(title, msg);
        }

        /// <summary>
        /// The following error methods all share the not-installed title and differ only in the
        /// message resource they show.
        /// </summary>
        public void PgPcNotAllowedToInstall()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotAllowedToBeInstalled;

            this.messageBoxService.ShowError(title, msg);
        }

        public void PgPcIsNotInstalled()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotProperlyInstalled;

            this.messageBoxService.ShowError(title, msg);
        }

        /// <summary>
        /// Reports a missing installation file as an error box; nothing is returned to the caller.
        /// </summary>
        public void PgPcInstallationFileMissing()
        {
            var title = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCNotInstalledTitle;
            var msg = Properties.Resources.Msg_IoCheckerApplication_IoCheckManager_PGPCInstallationFileMissing;

            this.messageBoxService.ShowError(title, msg);
        }
    }
}
