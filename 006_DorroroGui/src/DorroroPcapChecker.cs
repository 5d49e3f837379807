using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Dorroro.Utilities;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Services.WinPcap;
using Result = Velteza.Common.Base.Result;

namespace Dorroro.Gui
{
    /// <summary>
    /// Runs the Npcap check at startup and offers to install or replace the driver from the bundled
    /// installer. Every path that ends without a working install shows a message and then throws a
    /// Win32Exception.
    /// </summary>
    internal static class DorroroPcapChecker
    {
        /// <summary>
        /// Path to Npcap installer
        /// </summary>
        private static readonly string PathToNPcap = Path.Combine(DorroroPath.DorroroAppPath, "Misc", "npcap", "npcap-1.55-oem.exe");

        /// <summary>
        /// Check if Npcap is installed and try to install if not installed
        /// </summary>
        public static void Check()
        {
            //DORRORO is working only with Npcap and this code is taking care only of it. No need to check WinPcap...
            if (DorroroPcapChecker.IsPcapInstalled().IsSuccess)
            {
                // When Npcap is present, only its version is checked. Any other installed driver
                // is offered a replacement, and the installer runs with simultaneous install
                // enabled.
                if (InstalledPcapIsNPcap().Value)
                {
                    // Installation runs only if the version check fails and the user then agrees.
                    // A rejected prompt or a failed installer both end in PcapIsNotInstalled.
                    IsNpcapValidVersion().OnFailure(() => //If Npcap is installed, check if the installed version is valid
                         AskForInstallation(true)
                         .OnSuccess(() =>
                                        CheckNPcapPath().OnSuccess(() => RunPcapInstaller(false).OnFailure(PcapIsNotInstalled))
                                                        .OnFailure(PcapInstallerNotFound))
                         .OnFailure(PcapIsNotInstalled));
                }
                else
                    NotifyAboutOutdatedPcap()
                        .OnSuccess(() =>
                                       CheckNPcapPath().OnSuccess(() => RunPcapInstaller(true).OnFailure(PcapIsNotInstalled))
                                       .OnFailure(PcapInstallerNotFound))
                        .OnFailure(PcapIsNotInstalled);
            }
            else
                AskForInstallation(false)
                    .OnSuccess(() =>
                                   CheckNPcapPath().OnSuccess(() => RunPcapInstaller(false).OnFailure(PcapIsNotInstalled))
                                                   .OnFailure(PcapInstallerNotFound))
                    .OnFailure(PcapIsNotInstalled);
        }

        /// <summary>
        /// Check if currently installed Pcap is NPcap or WinPcap
        /// </summary>
        /// <returns> True if installed Pcap is NPcap, false if NPcap is not installed or if WinPcap is installed </returns>
        private static Result<bool> InstalledPcapIsNPcap()
        {
            // The matches are ordinal and case-sensitive. Npcap is tested first, so an info string
            // that names both drivers counts as Npcap.
            var info = WinPcapService.GetInstalledPcapInfoPron().Value;
            if (info.Contains("nPcap"))
                return Result.Ok(true);
            if (info.Contains("winPcap"))
                return Result.Ok(false);

            // Any other info string fails with "N/A", so neither driver was recognized.
            return Result.Fail<bool>("N/A");
        }

        /// <summary>
        /// Check if the installed version of Npcap is valid
        /// </summary>
        /// <returns> Result of actions </returns>
        private static Result IsNpcapValidVersion()
        {
            if (!WinPcapService.CheckNPcapVersion())
                return Result.Fail("Invalid version of Npcap is installed!");

            return Result.Ok();
        }

        /// <summary>
        /// Check if NPcap is installed
        /// </summary>
        /// <returns> Result of </returns>
        private static Result IsPcapInstalled()
        {
            if (!WinPcapService.IsWinPcapInstalled())
                return Result.Fail("WinPcap or Npcap is not installed!");

            return Result.Ok();
        }

        /// <summary>
        /// Check if path to NPcap executable is valid
        /// </summary>
        /// <returns> Result of </returns>
        private static Result CheckNPcapPath()
        {
            if (!File.Exists(PathToNPcap))
                return Result.Fail($"nPcap was not found under path \"{PathToNPcap}\"");

            return Result.Ok();
        }
        
        /// <summary>
        /// Run NPcap's installer
        /// </summary>
        /// <param name="isSimultaneousInstallEnabled"> Check if simultaneous installation of WinPcap is required </param>
        private static Result RunPcapInstaller(bool isSimultaneousInstallEnabled)
        {
            var msgBoxHeader = Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_InstallationFailed_Header;
            var installedPcapInfo = WinPcapService.GetInstalledPcapInfoPron();

            //Setup process with installer
            try
            {
                // "/S" runs the installer silently. The argument set is replaced below only when a
                // WinPcap install has to be handled.
                var installerProcess = new Process{StartInfo = new ProcessStartInfo(PathToNPcap) { Arguments = "/S" } };
                // The extended arguments are used either when the caller asks for them or when the
                // installed driver reports "winPcap". A failed info lookup counts as not WinPcap.
                if (isSimultaneousInstallEnabled || (installedPcapInfo.IsSuccess && installedPcapInfo.Value.Contains("winPcap")))
                    installerProcess = new Process { StartInfo = new ProcessStartInfo(PathToNPcap) { Arguments = "/S /winpcap_mode no" } };

                // "runas" asks for elevation through the shell. If the user declines the UAC
                // prompt, Start throws, and the catch below reports it.
                installerProcess.StartInfo.Verb = "runas";
                installerProcess.Start();
                // Blocks until the installer finishes, so the result is known before startup
                // continues.
                installerProcess.WaitForExit();
                // Any nonzero exit code is treated as a failed installation, and the code is shown
                // to the user.
                if(installerProcess.ExitCode != 0)
                {
                    var msgBoxText = string.Format(Properties.Resources
                            .Msg_DorroroGui_DorroroPcapChecker_InstallationFailedExitCode_Message,
                        installerProcess.ExitCode);
                    // DefaultDesktopOnly lets the box appear without an owner window, since no
                    // main window exists yet at this point.
                    MessageBox.Show
                    (
                        msgBoxText,
                        msgBoxHeader,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation,
                        MessageBoxResult.Cancel,
                        MessageBoxOptions.DefaultDesktopOnly
                    );
                    return Result.Fail(msgBoxText);
                }
            }
            catch (Exception e)
            {
                var msgBoxText = string.Format(Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_InstallationFailedError_Message, e.Message);
                MessageBox.Show
                        (
                            msgBoxText,
                            msgBoxHeader,
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand,
                            MessageBoxResult.Cancel,
                            MessageBoxOptions.DefaultDesktopOnly
                        );
                return Result.Fail(msgBoxText);
            }
            return Result.Ok();
        }
        
        /// <summary>
        /// Ask if Npcap should be installed
        /// </summary>
        /// <param name="isReinstallation"> True if user needs to install Npcap after changing the version!</param>
        /// <returns> Success if user accepts installation </returns>
        private static Result<bool> AskForInstallation(bool isReinstallation)
        {
            // Exactly one of the two prompts below runs. Only an explicit Yes leads to
            // installation.
            var userResult = MessageBoxResult.None;

            if (isReinstallation)
                userResult = MessageBox.Show
                        (
                            Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_AskForNPcapReinstallation_Message,
                            Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_AskForNPcapReinstallation_Header,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Exclamation,
                            MessageBoxResult.Cancel,
                            MessageBoxOptions.DefaultDesktopOnly
                        );
            if (!isReinstallation)
                userResult = MessageBox.Show
                        (
                            Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_AskForWinCapInstallation_Message,
                            Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_AskForWinCapInstallation_Header,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Hand,
                            MessageBoxResult.Cancel,
                            MessageBoxOptions.DefaultDesktopOnly
                        );

            // No, or closing the box, falls through to failure. On success the value carries the
            // flag, not the user's answer.
            if (userResult == MessageBoxResult.Yes)
                return Result.Ok(isReinstallation);

            return Result.Fail<bool>("Installation of nPcap was rejected!");
        }

        /// <summary>
        /// Notify to user that installed version of NPcap is not valid
        /// </summary>
        /// <returns> Success if user agrees to reinstall </returns>
        private static Result NotifyAboutOutdatedPcap()
        {
            // Starts as a failure so that only an explicit Yes allows the reinstall.
            Result result = Result.Fail("No reinstall");

            var userResult = MessageBox.Show
                (
                    Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_OutdatedNpfNotification_Message,
                    Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_OutdatedNpfNotification_Header,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Exclamation,
                    MessageBoxResult.Cancel,
                    MessageBoxOptions.DefaultDesktopOnly
                );
            if (userResult == MessageBoxResult.Yes)
                result = Result.Ok();
            return result;
        }

        /// <summary>
        /// Run this method when NPcap is not installed
        /// </summary>
        private static void PcapIsNotInstalled()
        {
            MessageBox.Show
            (
                Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_WinPcapNotInstalled_Message,
                Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_WinPcapNotInstalled_Header,
                MessageBoxButton.OK,
                MessageBoxImage.Hand,
                MessageBoxResult.Cancel,
                MessageBoxOptions.DefaultDesktopOnly
            );
            // Throws after the message has been shown. Nothing in this class catches it.
            throw new Win32Exception("Npcap is not installed!");
        }

        /// <summary>
        /// Method that is run if Npcap is not installed and DORRORO was not able to find Npcap installer
        /// </summary>
        private static void PcapInstallerNotFound()
        {
            MessageBox.Show
            (
                string.Format(Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_WinPcapInstallerNotFound_Message, PathToNPcap),
                Properties.Resources.Msg_DorroroGui_DorroroPcapChecker_WinPcapNotInstalled_Header,
                MessageBoxButton.OK,
                MessageBoxImage.Hand,
                MessageBoxResult.Cancel,
                MessageBoxOptions.DefaultDesktopOnly
            );
            // Same ending as PcapIsNotInstalled, but the message shows the installer path that was
            // searched.
            throw new Win32Exception("Npcap installer not found!");
        }
    }
}
