/*
 * Picks one of two I/O check implementations for each device, forwards calls to it, and wraps the
 * check with scanner and capture control. SelectIoCheckManager chooses the OMS manager when the
 * device ID is listed in ExtraTreatment.IoCheckControllers and the IOC manager otherwise, then
 * moves weak subscriptions from the old manager to the new one. The chosen manager's
 * IsCollectingData and WaitingMessage changes are copied onto this object, and its IoCheckEvent is
 * raised again from here. Initializing turns OMS scanning off and both dispose methods turn it
 * back on; starting and stopping a check switch between network scanner capture and an I/O test
 * capture file.
 */
using Prism.Events;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Velteza.Common.Base;
using Velteza.Common.ViewModels;
using Velteza.Scanner.Domain.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Iaux = Dorroro.Common.Interfaces;
using Iscn = Velteza.Scanner.Common.Interfaces;
using PC = Dorroro.Utilities.DorroroPath;

namespace Dorroro.IoCheckerApplication
{
    public class IoCheckManager : ViewModelBase, IIoCheckManager
    {
        IIoCheckOmsManager omsManager;
        IIoCheckIocManager iocManager;
        Iaux.ICaptureManager captureManager;
        Iaux.INetworkScannerManager scannerManager;
        Iscn.IOmsScannerManager omsScannerManager;

        public IoCheckManager(IIoCheckOmsManager omsManager, IIoCheckIocManager iocManager, IAuxiliaryCoreManager auxiliaryCoreManager, ICaptureManager captureManager, INetworkScannerManager scannerManager)
        {
            this.omsManager = omsManager;
            this.iocManager = iocManager;
            this.captureManager = captureManager;
            this.scannerManager = scannerManager;
            // The auxiliary core manager is cast to the scanner interface to reach its OmsManager;
            // an instance that does not implement that interface makes the constructor throw
            // InvalidCastException.
            this.omsScannerManager = ((Iscn.IScannerAuxiliaryCoreManager)auxiliaryCoreManager).OmsManager;
        }

        /// <summary>
        /// Stays null until SelectIoCheckManager runs, so the pass-through methods below do nothing
        /// or return null before a device is selected.
        /// </summary>
        private IIoCheckManager currentManager;
        public IIoCheckManager CurrentManager
        {
            get
            {
                return currentManager;
            }

            set
            {
                currentManager = value;
                OnPropertyChanged(nameof(CurrentManager));
            }
        }

        private bool isCollectingData;
        public bool IsCollectingData
        {
            get
            {
                return isCollectingData;
            }

            set
            {
                isCollectingData = value;
                OnPropertyChanged(nameof(IsCollectingData));
            }
        }

        private string waitingMessage;
        public string WaitingMessage
        {
            get
            {
                return waitingMessage;
            }

            set
            {
                waitingMessage = value;
                OnPropertyChanged(nameof(WaitingMessage));
            }
        }

        public event EventHandler<IoCheckEventArgs> IoCheckEvent;

        public void SelectIoCheckManager(IDevice device)
        {

            // CanInitializeIoCheck and InitializeIoCheck both call this method, so the same
            // manager can be selected twice in a row; removing the handlers first stops its events
            // from being forwarded twice.
            if (CurrentManager != null)
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler((INotifyPropertyChanged)CurrentManager, nameof(INotifyPropertyChanged.PropertyChanged), CurrentManager_PropertyChanged);
                WeakEventManager<IIoCheckManager, IoCheckEventArgs>.RemoveHandler(CurrentManager, nameof(IIoCheckManager.IoCheckEvent), CurrentManager_IoCheckEvent);
            }
            if (ExtraTreatment.IoCheckControllers.Contains(device.DeviceID))
            {
                CurrentManager = omsManager;
            }
            else
            {
                CurrentManager = iocManager;
            }

            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)CurrentManager, nameof(INotifyPropertyChanged.PropertyChanged), CurrentManager_PropertyChanged);
            WeakEventManager<IIoCheckManager, IoCheckEventArgs>.AddHandler(CurrentManager, nameof(IIoCheckManager.IoCheckEvent), CurrentManager_IoCheckEvent);
        }

        private void CurrentManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties are copied; other property changes on the selected manager
            // are ignored.
            if (e.PropertyName == nameof(CurrentManager.IsCollectingData))
            {
                IsCollectingData = CurrentManager.IsCollectingData;
            }

            if (e.PropertyName == nameof(CurrentManager.WaitingMessage))
            {
                WaitingMessage = CurrentManager.WaitingMessage;
            }
        }

        private void CurrentManager_IoCheckEvent(object sender, IoCheckEventArgs e)
        {
            // Raised again with this object as the sender, so listeners never see which inner
            // manager fired it.
            IoCheckEvent?.Invoke(this, e);
        }

        public void DisposeIoCheck()
        {
            CurrentManager?.DisposeIoCheck();
            // Runs even when no manager is selected, which undoes the scanning switch-off made in
            // InitializeIoCheck.
            omsScannerManager.IsScanningEnabled = true;
        }

        public void DisposeIoCheckAsync()
        {
            CurrentManager?.DisposeIoCheckAsync();
            omsScannerManager.IsScanningEnabled = true;
        }

        public Result CanInitializeIoCheck(IDevice device)
        {
            // Checking also selects the manager and rewires its events. Both branches assign an
            // injected manager, so the null result below comes only from a null injection.
            SelectIoCheckManager(device);

            if (CurrentManager == null)
            {
                return Result.Fail("Manager is not selected.");
            }

            return CurrentManager.CanInitializeIoCheck(device);
        }

        public void InitializeIoCheck(IDevice device, Action onInitSuccess)
        {
            // Turned off before selection, so scanning stays off even if no check starts; only a
            // dispose method turns it back on.
            omsScannerManager.IsScanningEnabled = false;

            SelectIoCheckManager(device);
            CurrentManager?.InitializeIoCheck(device, onInitSuccess);
        }

        public void StartIoCheck(object parameter)
        {
            // Order matters: the network scanner stops capturing, the last I/O test capture file
            // is closed, and a new one is opened under the next file name.
            scannerManager.StopCapture();
            captureManager.StopCapture(captureManager.GetLastCaptureFile(PC.DorroroIoTestCapturePath));
            captureManager.StartCapture(captureManager.GetNextCaptureFile(PC.DorroroIoTestCapturePath), 1, 2);

            CurrentManager?.StartIoCheck(parameter);
        }

        public void StopIoCheck(object parameter)
        {
            // Undoes StartIoCheck in reverse order: the check stops, the I/O test capture closes,
            // and network scanner capture resumes.
            CurrentManager?.StopIoCheck(parameter);
            captureManager.StopCapture(captureManager.GetLastCaptureFile(PC.DorroroIoTestCapturePath));
            scannerManager.StartCapture();
        }

        public void SubscribeEvents(bool addHandler)
        {
            CurrentManager?.SubscribeEvents(addHandler);
        }

        public void SetDiagBufferState(bool start)
        {
            CurrentManager?.SetDiagBufferState(start);
        }

        public void SetIoCheckMode(bool isApi)
        {
            CurrentManager?.SetIoCheckMode(isApi);
        }

        public void LoadParameters(string path)
        {
            CurrentManager?.LoadParameters(path);
        }

        /// <summary>
        /// Returns null, not an empty list, when no manager has been selected.
        /// </summary>
        public System.Collections.Generic.IList<ModulesInterop.IChannelViewModel> GetModuleChannels(IModule module)
        {
            return CurrentManager?.GetModuleChannels(module);
        }
    }
}
