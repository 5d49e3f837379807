/*
 * Holds the selected network adapter and packet device and selects an adapter; a second interface
 * exposes settable callbacks for adapter status and selection changes.
 */
namespace Dorroro.Scanner.Communication {
    using System;
    using PcapDotNet.Core;
    using Velteza.Scanner.Domain.Interfaces;

    public interface IScannerNetworkAdapterManager {
        INetworkAdapter SelectedAdapter { get; set; }
        IPacketDevice SelectedDevice { get; set; }

        void SelectNetworkAdapter();
    }
    public interface IScannerNetworkAdapterManagerActions {
        Action<INetworkAdapter> NetworkAdapterStatusChanged { get; set; }
        Action SelectedNetworkAdapterChanged { get; set; }
    }
}
