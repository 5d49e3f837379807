/*
 * Declares the IO check manager for a device. CanInitializeIoCheck reports through a Result
 * whether a device can be initialized. InitializeIoCheck takes a callback to run on success.
 * Start, stop and dispose calls then drive the check, and callers observe it through IoCheckEvent
 * and property-change notification.
 */
using Dorroro.Common.Events;
using Dorroro.Domain;
using ModulesInterop;
using Velteza.Common.Base;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// A handler signature for IoCheckEventArgs, separate from IoCheckEvent, which uses
    /// EventHandler.
    /// </summary>
    public delegate void IoCheckEventDelegate(IoCheckEventArgs iocheckEvent);

    public interface IIoCheckManager : INotifyPropertyChanged
    {
        event System.EventHandler<IoCheckEventArgs> IoCheckEvent;

        bool IsCollectingData { get; }
        string WaitingMessage { get; set; }


        void InitializeIoCheck(IDevice device, System.Action onInitSuccess);

        void DisposeIoCheck();

        void DisposeIoCheckAsync();

        void SetDiagBufferState(bool start);

        void SetIoCheckMode(bool isApi);

        /// <summary>
        /// Start and stop both take an optional untyped parameter that defaults to null.
        /// </summary>
        void StartIoCheck(object parameter = null);

        void StopIoCheck(object parameter = null);

        void SubscribeEvents(bool addHandler);

        void LoadParameters(string path);

        IList<IChannelViewModel> GetModuleChannels(IModule module);

        /// <summary>
        /// Determines if iocheck can be initialized to the device
        /// </summary>
        Result CanInitializeIoCheck(IDevice device);
    }
}
