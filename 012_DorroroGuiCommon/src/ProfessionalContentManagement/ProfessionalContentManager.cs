/*
 * Decides whether a licensed module may be opened by passing a fixed sequence of gates. First it
 * unpacks license templates into the SWS folder, then makes sure ALM is installed (offering to run
 * a bundled installer), waits for its service, reads the API library's file version, and checks
 * the license for that version. A missing license leads to a trial offer and claim, and a limited
 * license with no days left is refused. Otherwise access is claimed on a background task and true
 * is returned at once. Failures show an error dialog and return false, declining a dialog returns
 * false silently, a failed template copy is only logged, and a missing API library throws.
 */
namespace Dorroro.Gui.Common.ProfessionalContentManagement
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Gui.Common.Services;
    using Velteza.UI.Common.Services;
    using Ionic.Zip;
    using Properties;
    using Dorroro.Common.Logging;
    using Velteza.Common;
    using Velteza.Common.Base;
    using Velteza.Services.Interfaces;
    using Velteza.Services.Licensing;
    using Utilities;
    using IProfessionalContentManager = Dorroro.Common.Interfaces.IProfessionalContentManager;

    /// <summary>
    ///     Class that manages availability of DORRORO Professional module
    /// </summary>
    public class ProfessionalContentManager : IProfessionalContentManager
    {
        /// <summary>
        /// Used for every confirmation, error and link dialog shown while the module check runs.
        /// </summary>
        private readonly IMessageBoxService messageBoxService;
        private readonly Dorroro.Common.Interfaces.IDorroroLicenseManager dorroroLicenseManager;
        private readonly IAlmService almService;
        /// <summary>
        /// A fixed absolute folder; templates are extracted here at the start of every check.
        /// </summary>
        private const string SwsFolderPath = @"c:\ProgramData\Siemens\Automation\SWS\";
        /// <summary>
        /// The installer shipped under the application folder. Whether it exists decides between
        /// offering installation and sending the user to a download link.
        /// </summary>
        private readonly string pathToAlm = Path.Combine(DorroroPath.DorroroAppPath, "Misc", "ALM", "Siemens_Automation_License_Manager_V6.0 SP8.exe");
        /// <summary>
        /// Only this file's version is read. If the file is absent, CanNavigateToModule throws.
        /// </summary>
        private readonly string apiDllPath = Path.Combine(DorroroPath.DorroroAppPath, "CoreModules", "Dorroro.Api.dll");

        /// <summary>
        ///     Professional content manager
        /// </summary>
        /// <param name="messageBoxService">message box service</param>
        /// <param name="dorroroLicenseManager">DORRORO license manager</param>
        /// <param name="almService">ALM service</param>
        public ProfessionalContentManager(IMessageBoxService messageBoxService, Dorroro.Common.Interfaces.IDorroroLicenseManager dorroroLicenseManager, IAlmService almService)
        {
            this.messageBoxService = messageBoxService;
            this.dorroroLicenseManager = dorroroLicenseManager;
            this.almService = almService;
        }

        /// <summary>
        ///     Checks if specific module can be opened
        /// </summary>
        /// <param name="moduleName">module name</param>
        /// <returns>true if can be opened, false otherwise</returns>
        public bool CanNavigateToModule(string moduleName)
        {
            // The module name is formatted into the header, and that same header is used for every
            // dialog below.
            var dialogHeader = string.Format(Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_StartHeader, moduleName);
            var installText = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_InstallButton;
            var cancelText = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_CancelButton;
            var dorroroProfessionalUrl = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_DorroroProfessionalUrl;
            var almUrl = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_ALMUrl;
            // Both URLs come from resources and are parsed before any check runs, so a malformed
            // resource throws a UriFormatException here.
            var uriProfessional = new Uri(dorroroProfessionalUrl);
            var uriAlm = new Uri(almUrl);

            //copy license templates to the SWS folder
            var swsCopyResult = CopyLicenseTemplates();
            // A failed copy does not stop the flow. It is logged, and later it only changes which
            // message is shown if trial activation fails.
            if (swsCopyResult.IsFailure)
            {
                DorroroLogger.Error("Unable to copy DORRORO Professional license templates. " + swsCopyResult.ErrorMessage);
            }

            //check ALM service
            bool isAlmInstalled = almService.IsAlmInstalled();
            if (!isAlmInstalled)
            {
                // If the bundled installer is present, the user may run it. Otherwise they get the
                // download link and the method returns false.
                if (File.Exists(pathToAlm))
                {
                    var dialogContent = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_ALMNotInstalled_PathExists;
                    var result = messageBoxService.ShowConfirmation(dialogHeader, dialogContent, installText, cancelText, MessageBoxImage.Exclamation);
                    // Declining the installer offer ends the check with false and shows no further
                    // message.
                    if (!IsConfirmingResult(result))
                    {
                        return false;
                    }

                    var errorMessage = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_ALMInstallationFailed;
                    // Blocks until the installer process exits; a nonzero exit code or a failure
                    // to start the process counts as failure.
                    var installResult = RunAmlInstaller();
                    if (installResult.IsFailure)
                    {
                        DorroroLogger.Error(errorMessage);
                        messageBoxService.ShowError(dialogHeader, errorMessage);
                        return false;
                    }

                    // Waits one second before querying the installation state again. A second
                    // negative answer is handled exactly like a failed installation.
                    Thread.Sleep(1000);

                    isAlmInstalled = almService.IsAlmInstalled();
                    if (!isAlmInstalled)
                    {
                        DorroroLogger.Error(errorMessage);
                        messageBoxService.ShowError(dialogHeader, errorMessage);
                        return false;
                    }
                }
                else
                {
                    // The ALM URL is both formatted into the text and passed as the clickable
                    // link.
                    var dialogContent = string.Format(Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_ALMNotInstalled_PathDoNotExists, almUrl);
                    messageBoxService.ShowUriMessage(dialogHeader, dialogContent, uriAlm, MessageBoxImage.Error);
                    return false;
                }
            }

            //check if service is started
            int maximumWaitingTimeInMilliseconds = 5000;
            // Waits up to five seconds for the service to run. If it is still not running, an
            // error is shown and access is refused.
            var isServiceStarted = almService.IsServiceRunning(maximumWaitingTimeInMilliseconds);
            if (!isServiceStarted)
            {
                var errorMessage = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_ALMInstalled_NotStartedInGivenTime;
                DorroroLogger.Error(errorMessage);
                messageBoxService.ShowError(dialogHeader, errorMessage);
                return false;
            }

            var apiAppVersion = GetDorroroApiApplicationVersion();
            // Unlike the other failure paths here, a missing API library throws instead of
            // returning false.
            if (apiAppVersion == null)
            {
                throw new Exception("Unable to locate DORRORO Professional library.");
            }

            var licenseManager = dorroroLicenseManager.DorroroProfessionalLicenseManager;
            //Check license
            Result checkLicenseResult = licenseManager.PeekLicense(apiAppVersion);
            // A failed peek is treated as having no license. The user is offered trial activation,
            // with the professional URL passed as a link.
            if (checkLicenseResult.IsFailure)
            {
                DorroroLogger.Debug(checkLicenseResult.ErrorMessage);
                //Does not have Trial license - Offer Trial
                var dialogContent = string.Format(Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_OfferTrialActivation, moduleName, dorroroProfessionalUrl);

                //Request over DORRORO Function-Url
                installText = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_ActivateAndContinueButton;
                cancelText = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_CancelButton;
                // The buttons are relabelled for activation before this dialog, and the cancel
                // text is read again from the same resource.
                var result = messageBoxService.ShowUriMessage(dialogHeader, dialogContent, installText, cancelText, uriProfessional, MessageBoxImage.Information);
                if (!IsConfirmingResult(result))
                {
                    return false;
                }

                //Claim Trial license
                var activationResult = licenseManager.GrantAccess(apiAppVersion, LicenseFlags.TrialVersion);
                // When the trial claim fails, the ALM error code and text are logged. The message
                // shown depends on whether the earlier template copy failed; only the other branch
                // shows the link as a URI message.
                if (activationResult.IsFailure)
                {
                    DorroroLogger.Error("Unable to activate Trial license.");
                    DorroroLogger.Error(activationResult.ErrorMessage);
                    DorroroLogger.Error("ALM ErrorCode: " + licenseManager.ErrorCode);
                    DorroroLogger.Error("ALM ErrorText: " + licenseManager.ErrorText);

                    if (swsCopyResult.IsFailure)
                    {
                        dialogContent = string.Format(Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_TrialActivationFails_SwsTemplateCopyPreviouslyFailed, dorroroProfessionalUrl);
                        messageBoxService.ShowError(dialogHeader, dialogContent);
                    }
                    else
                    {
                        dialogContent = string.Format(Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_TrialActivationFails, dorroroProfessionalUrl);
                        messageBoxService.ShowUriMessage(dialogHeader, dialogContent, uriProfessional, MessageBoxImage.Error);
                    }

                    return false;
                }

                // A granted trial returns true right away, skipping the expiry check and the
                // background claim below.
                return true;
            }

            // Limited licenses with zero or negative remaining days are refused. Unlimited
            // licenses skip this check whatever RemainingDays holds.
            if (licenseManager.IsLimited && licenseManager.RemainingDays <= 0)
            {
                string licenseName = string.Empty;
                // Trial is checked before demo. The final branch repeats the IsLimited test
                // already passed by the enclosing condition, so a limited license that is neither
                // trial nor demo gets the rental name.
                if (licenseManager.IsTrial)
                {
                    licenseName = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_LicenseName_Trial;
                }
                else if (licenseManager.IsDemo)
                {
                    licenseName = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_LicenseName_Demo;
                }
                else if (licenseManager.IsLimited)
                {
                    licenseName = Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_LicenseName_Rental;
                }

                //License expires
                var dialogContent = string.Format(Resources.Msg_DorroroGuiCommon_ProfessionalContentManagement_ProfessionalContentManager_LicenseExpired, moduleName, licenseName,
                    dorroroProfessionalUrl);
                // The message shows the license kind that expired and offers the professional URL
                // as a link; the method then refuses access.
                messageBoxService.ShowUriMessage(dialogHeader, dialogContent, uriProfessional, MessageBoxImage.Error);

                return false;
            }

            //Claim license - fire & forget
            Task.Run(() =>
            {
                // Runs on a thread-pool task that is not awaited, so the caller already has true
                // before this claim finishes. A failed claim is only logged at debug level,
                // together with the ALM error, severity and text.
                var isClaimResult = licenseManager.GrantAccess(apiAppVersion, LicenseFlags.None);
                if (isClaimResult.IsFailure)
                {
                    DorroroLogger.Debug("Api license cannot be claimed, because is used by another user account.");
                    DorroroLogger.Debug("Error code: " + licenseManager.ErrorCode + ". Severity: " + licenseManager.SeverityCode + ". Error text " + licenseManager.ErrorText + ".");
                }
            });

            return true;
        }

        /// <summary>
        /// Starts the bundled installer, then waits for it on a helper thread, polling every 200 ms
        /// until that thread ends. Any exception, such as a failure to start the process, becomes a
        /// failed Result.
        /// </summary>
        private Result RunAmlInstaller()
        {
            try
            {
                var handleToProcess = new Process() {StartInfo = new ProcessStartInfo(this.pathToAlm)};
                handleToProcess.Start();
                var thread = new Thread(() => { WaitForProcessClose(handleToProcess); });
                thread.Start();

                while (thread.IsAlive)
                {
                    Thread.Sleep(200);
                }

                // Exit code 0 is the only success value. Nonzero codes and exceptions both produce
                // the same failure message.
                if (handleToProcess.ExitCode != 0)
                {
                    return Result.Fail("Installation was canceled!");
                }
            }
            catch (Exception)
            {
                return Result.Fail("Installation was canceled!");
            }

            return Result.Ok();
        }

        private bool WaitForProcessClose(Process handleToProcess)
        {
            // Blocks the calling thread until the installer process exits.
            handleToProcess.WaitForExit();
           return true;
        }

        /// <summary>
        /// Reads the API DLL's file version string and wraps it in an ApplicationVersion. It
        /// returns null when the file is missing; a null or unparsable version string throws from
        /// the System.Version constructor.
        /// </summary>
        private ApplicationVersion GetDorroroApiApplicationVersion()
        {
            var dorroroApiLocation = apiDllPath;
            if (!File.Exists(dorroroApiLocation))
            {
                return null;
            }

            var version = FileVersionInfo.GetVersionInfo(dorroroApiLocation).FileVersion;
            return new ApplicationVersion(new System.Version(version));
        }

        /// <summary>
        /// No, Cancel and None count as declining; any other result, such as OK or Yes, counts as
        /// confirming.
        /// </summary>
        private bool IsConfirmingResult(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.No:
                case MessageBoxResult.Cancel:
                    return false;
                default:
                    return result != MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Extracts the zip archive embedded as a resource into the SWS folder. Existing files are
        /// kept rather than overwritten, so repeated calls leave templates already present
        /// untouched. Any exception is logged at debug level and returned as a failed Result
        /// carrying its message.
        /// </summary>
        private Result CopyLicenseTemplates()
        {
            var swsData = Resources.DORRORO_Professional_SWS;
            try
            {
                // CreateDirectory has no effect when the folder already exists, so it can run on
                // every check.
                Directory.CreateDirectory(SwsFolderPath);
                using (var inputStream = new MemoryStream(swsData))
                using (var zipContent = ZipFile.Read(inputStream))
                {
                    zipContent.ExtractAll(SwsFolderPath, ExtractExistingFileAction.DoNotOverwrite);
                }
            }
            catch(Exception e)
            {
                DorroroLogger.Debug(e);
                return Result.Fail(e.Message);
            }

            return Result.Ok();
        }
    }
}
