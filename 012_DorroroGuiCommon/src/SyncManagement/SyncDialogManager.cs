/*
 * Coordinates user questions around scanner refreshes when a background service scan competes with
 * them. RefreshScanner either refreshes at once, or asks the user to stop a running service scan
 * and records a pending refresh. A one-second timer started by Init carries out that refresh once
 * the scanner manager no longer reports a pending stop request. Both the timer and RefreshScanner
 * also ask whether a requested service scan should stop the current scan.
 */
using Dorroro.Common.Interfaces;
using Velteza.Common.Base;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Services;
using System;
using System.Windows;
using System.Windows.Threading;
using Res = Dorroro.Gui.Common.Properties.Resources;

namespace Dorroro.Gui.Common.SyncManagement
{
    public class SyncDialogManager : ViewModelBase, ISyncDialogManager
    {
        private IMessageBoxService messageBoxService;
        private INetworkScannerManager scannerManager;
        /// <summary>
        /// Its ticks run on the dispatcher of the thread that calls Init, so any dialogs raised
        /// from a tick appear on that thread.
        /// </summary>
        private DispatcherTimer flagCheckTimer;

        private bool scannerRefreshRequested;

        public SyncDialogManager(INetworkScannerManager scannerManager, IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
            this.scannerManager = scannerManager;
        }

        public void Init()
        {
            flagCheckTimer = new DispatcherTimer(
                new TimeSpan(0, 0, 0, 1),
                DispatcherPriority.Normal,
                FlagCheckTimerTick,
                Dispatcher.CurrentDispatcher);

            flagCheckTimer.Start();
        }

        /// <summary>
        /// Returns Ok(true) only when the refresh started immediately. Ok(false) means the refresh
        /// was deferred to the timer, refused by the scanner manager, or dropped because the user
        /// let the service scan take over.
        /// </summary>
        public Result<bool> RefreshScanner()
        {
            Result<bool> result = Result.Ok(true);

            if (CheckIsServiceScanRequested())
            {
                return Result.Ok(false);
            }

            if (scannerManager.IsServiceScanning)
            {
                result = Result.Ok(false);

                if (messageBoxService.ShowQuestion(Res.Msg_DorroroGuiCommon_SyncManagement_StopServiceScannerRequestTitle,
                        Res.Msg_DorroroGuiCommon_SyncManagement_StopServiceScannerRequestMessage) == MessageBoxResult.Yes)
                {
                    scannerManager.IsServiceScanStopRequested = true;
                    scannerRefreshRequested = true;
                }
            }
            else if (!scannerManager.Refresh())
            {
                result = Result.Ok(false);
                messageBoxService.ShowWarning(Res.Msg_DorroroGuiCommon_SyncManagement_ScannerRunningTitle,
                    Res.Msg_DorroroGuiCommon_SyncManagement_ScannerRunningMessage);
            }

            return result;
        }

        private void FlagCheckTimerTick(object sender, EventArgs e)
        {
            // Refreshes only after the stop request raised in RefreshScanner has been cleared. The
            // pending flag is reset first, so the deferred refresh runs once.
            if (scannerRefreshRequested && !scannerManager.IsServiceScanStopRequested)
            {
                scannerRefreshRequested = false;
                scannerManager.Refresh();
            }

            CheckIsServiceScanRequested();
        }

        private bool CheckIsServiceScanRequested()
        {
            if (scannerManager.IsScanning && scannerManager.IsServiceScanRequested)
            {
                // Cleared before the question is shown, so each request is asked about at most
                // once, whatever the answer.
                scannerManager.IsServiceScanRequested = false;
                if (messageBoxService.ShowQuestion(Res.Msg_DorroroGuiCommon_SyncManagement_ScannerServiceTitle,
                        Res.Msg_DorroroGuiCommon_SyncManagement_ScannerServiceMessage) == MessageBoxResult.Yes)
                {
                    scannerManager.Stop();
                    return true;
                }
            }

            return false;
        }
    }
}
