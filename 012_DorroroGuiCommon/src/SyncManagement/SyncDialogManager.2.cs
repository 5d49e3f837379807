/*
 * Coordinates manual refreshes of a network scanner with service scans, asking the user through
 * message boxes before one interrupts the other. While a service scan runs, RefreshScanner only
 * asks to stop it and records a pending refresh. The one-second dispatcher timer started by Init
 * performs that refresh once IsServiceScanStopRequested reads false again. Each tick also offers
 * to stop the scanner when a service scan has been requested. Init must be called on the UI
 * thread, since the timer is bound to the current dispatcher.
 */
using System;
using System.Windows;
using Dorroro.Gui.Common.Services;
using Velteza.Common.Base;
using Dorroro.Gui.Common.Properties;
using Dorroro.Common.Interfaces;
using System.Windows.Threading;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.SyncManagement
{
   public class SyncDialogManager : ViewModelBase, ISyncDialogManager
   {
      private IMessageBoxService messageBoxService;

      private INetworkScannerManager scannerManager;

      private DispatcherTimer flagCheckTimer;

      private bool scannerRefreshRequested;

      public SyncDialogManager(INetworkScannerManager scannerManager, IMessageBoxService messageBoxService)
      {
         this.messageBoxService = messageBoxService;
         this.scannerManager = scannerManager;
      }

      public void Init()
      {
         this.flagCheckTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 1), DispatcherPriority.Normal, FlagCheckTimerTick, Dispatcher.CurrentDispatcher);
         this.flagCheckTimer.Start();
      }

      /// <summary>
      /// Returns Ok(true) only when Refresh ran now and succeeded; every deferred, declined or
      /// failed case returns Ok(false).
      /// </summary>
      public Result<bool> RefreshScanner()
      {
         var result = Result.Ok(true);

         // Checked first so that a waiting service-scan request wins: if the user agrees, the
         // scanner is stopped and no refresh is started.
         if (this.CheckIsServiceScanRequested())
         {
            return Result.Ok(false);
         }

         if (scannerManager.IsServiceScanning)
         {
            result = Result.Ok(false);
            if (this.messageBoxService.ShowQuestion(Resources.Msg_DorroroGuiCommon_SyncManagement_StopServiceScannerRequestTitle,
                                               Resources.Msg_DorroroGuiCommon_SyncManagement_StopServiceScannerRequestMessage) == MessageBoxResult.Yes)
            {
               scannerManager.IsServiceScanStopRequested = true;
               this.scannerRefreshRequested = true;
            }
         }
         else if (!scannerManager.Refresh())
         {
            result = Result.Ok(false);
            this.messageBoxService.ShowWarning(Resources.Msg_DorroroGuiCommon_SyncManagement_ScannerRunningTitle,
                                          Resources.Msg_DorroroGuiCommon_SyncManagement_ScannerRunningMessage);
         }

       return result;
      }


      private void FlagCheckTimerTick(object sender, EventArgs e)
      {
         if (this.scannerRefreshRequested &&
             !scannerManager.IsServiceScanStopRequested)
         {
            // Cleared before refreshing, so the deferred refresh runs only once.
            this.scannerRefreshRequested = false;
            this.scannerManager.Refresh();
         }

         this.CheckIsServiceScanRequested();
      }

      private bool CheckIsServiceScanRequested()
      {
         if (scannerManager.IsRunning &&
             scannerManager.IsServiceScanRequested)
         {
            // Cleared before asking, so each request produces a single question even when the user
            // answers No.
            scannerManager.IsServiceScanRequested = false;
            if (this.messageBoxService.ShowQuestion(Resources.Msg_DorroroGuiCommon_SyncManagement_ScannerServiceTitle,
                                                    Resources.Msg_DorroroGuiCommon_SyncManagement_ScannerServiceMessage) == MessageBoxResult.Yes)
            {
               this.scannerManager.Stop();
               return true;
            }
         }

         return false;
      }
   }
}
