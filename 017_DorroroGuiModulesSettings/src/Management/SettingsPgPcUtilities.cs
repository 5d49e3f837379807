/*
 * Each prompt reads its localized title, text and button captions from the module resources and
 * shows them through the message box service. The Ask methods turn the user's answer into a Result
 * that succeeds only on OK, so a caller decides whether to install or activate from that Result
 * alone. The other dialog methods only inform the user and return nothing. The path and version
 * properties read DorroroPgPc on every access, so this class caches nothing.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Modules.Settings.Properties;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;
using System.Windows;

namespace Dorroro.Gui.Modules.Settings.Management
{
    /// <summary>
    /// Shows the dialogs for installing, reinstalling or activating the PG/PC package, and passes
    /// through its fixed paths and version values from DorroroPgPc.
    /// </summary>
    public class SettingsPgPcUtilities : ISettingsPgPcUtilities, IPgPcCheckerUtilities
    {
        /// <summary>
        /// Assigned only in the constructor and used by every dialog method.
        /// </summary>
        private IMessageBoxService messageBoxService;

        public SettingsPgPcUtilities(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        public string PGPCLowestVersion => DorroroPgPc.PGPCLowestVersion;
        public string PathToPGPCDirectory => DorroroPgPc.PathToPGPCDirectory;
        public string PathToPGPCInstallPath => DorroroPgPc.PathToPGPCInstallPath;
        public string PGPCNameContains => DorroroPgPc.PGPCNameContains;
        public string OMSLicenseRegKey => DorroroPgPc.OMSLicenseRegKey;

        /// <summary>
        /// Error dialog with no choice, shown under the license-key title when installing the key
        /// is not permitted.
        /// </summary>
        public void PgPcRegKeyNotAllowedToInstall()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCRegKeyNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCRegKeyNotAllowedToBeInstalled;
            messageBoxService.ShowError(title, message);
        }

        /// <summary>
        /// The confirm button is labeled Install; cancelling or closing the dialog yields a failed
        /// Result whose message is a fixed English text, not a resource.
        /// </summary>
        public Result AskForRegKeyInstallation()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCRegKeyNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCRegKeyNotInstalled;
            string okBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_InstallButton;
            string cancelBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_CancelButton;
            if (messageBoxService.ShowConfirmation(title, message, okBtn, cancelBtn,
                                                   MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return Result.Fail("Add of PGPC licence was rejected!");

            return Result.Ok();
        }
        /// <summary>
        /// Same prompt shape as the license-key question, but with the not-installed title and text
        /// for a missing package.
        /// </summary>
        public Result AskForInstallation()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalled;
            string okBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_InstallButton;
            string cancelBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_CancelButton;
            if (messageBoxService.ShowConfirmation(title, message, okBtn, cancelBtn,
                                                   MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return Result.Fail("Installation of PGPC was rejected!");

            return Result.Ok();
        }
        /// <summary>
        /// Shares the install button and failure message with AskForInstallation; only the text
        /// differs, telling the user the installed version is not valid.
        /// </summary>
        public Result AskForReinstallation()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCInvalidVersion;
            string okBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_InstallButton;
            string cancelBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_CancelButton;
            if (messageBoxService.ShowConfirmation(title, message, okBtn, cancelBtn,
                                                   MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return Result.Fail("Installation of PGPC was rejected!");

            return Result.Ok();
        }
        /// <summary>
        /// Uses the license-key title with an Activate button; any answer other than OK fails the
        /// Result.
        /// </summary>
        public Result AskForS7DosServiceActivation()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCRegKeyNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCServiceNotActivated;
            string okBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_ActivateButton;
            string cancelBtn = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_CancelButton;
            if (messageBoxService.ShowConfirmation(title, message, okBtn, cancelBtn,
                                                   MessageBoxImage.Exclamation) != MessageBoxResult.OK)
                return Result.Fail("Activation of PGPC was rejected!");

            return Result.Ok();
        }
        /// <summary>
        /// Information only; the restart is left to the user.
        /// </summary>
        public void RestartApplicationHint()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCRestartRecommendation;
            messageBoxService.ShowInformation(title, message);
        }
        /// <summary>
        /// Error shown when installing the package itself is not permitted.
        /// </summary>
        public void PgPcNotAllowedToInstall()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotAllowedToBeInstalled;
            messageBoxService.ShowError(title, message);
        }
        /// <summary>
        /// Error for a package found in an improper installed state.
        /// </summary>
        public void PgPcIsNotInstalled()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotProperlyInstalled;
            messageBoxService.ShowError(title, message);
        }
        /// <summary>
        /// Error for the case where the installation file cannot be found; like the other notices,
        /// it returns nothing for the caller to check.
        /// </summary>
        public void PgPcInstallationFileMissing()
        {
            string title = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCNotInstalledTitle;
            string message = Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_PGPCInstallationFileMissing;
            messageBoxService.ShowError(title, message);
        }
    }
}
