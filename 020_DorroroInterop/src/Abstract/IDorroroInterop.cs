/*
 * Defines the contract a client uses to drive the network scanner and I/O checks. Init prepares
 * the implementation; then scan control, adapter selection and I/O check calls act on it. The
 * devices, topology, connections, adapters and scanner status are read back as properties, and
 * changes are announced through the DevicesUpdate and ScannerStatusChange events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Dorroro.Common.Events;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;

using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Interop.Abstract
{
    /// <summary>
    ///     Interop interface for communicating with Dorroro service.
    /// </summary>
    public interface IDorroroInterop
    {
        #region Events
        event EventHandler DevicesUpdate;
        #endregion

        #region Methods

        void Init();

        void StartScan();

        void StopScan();

        void SetScannerCycle(uint scannerIdleTime);

        void SetNetworkAdapter(string adapterId);

        void FlashStop();

        void InitializeIoCheck(IDevice device, Action onInitSuccess);

        void StartIoCheck();

        void StopIoCheck();

        void LoadModuleParameters(string path);

        IList<IModuleChannel> GetModuleChannels(IModule module);

        #endregion

        #region Properties

        ObservableCollection<IDevice> Devices { get; }

        Topology OnlineTopology { get; }

        IEnumerable<IConnection> Connections { get; }

        IEnumerable<INetworkAdapter> Adapters { get; }

        DorroroState ScannerStatus { get; }

        /// <summary>
        /// True once Init has completed; members that depend on services resolved there need it
        /// first.
        /// </summary>
        bool IsInitialized { get; }

        #endregion

        #region Events

        event EventHandler<DorroroStatusChangeEventArgs> ScannerStatusChange;
        #endregion
    }
}
