namespace Velteza.Scanner.Domain.Interfaces
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// A device found by the scanner, with its interfaces, ports, modules and read data.
    /// </summary>
    public interface IScannerDevice : IScannerPnInterfaceBase, INotifyPropertyChanged
    {
        string DeviceName { get; set; }

        int DeviceID { get; set; }

        int ManufacturerID { get; set; }

        ScannerInterfaceRole InterfaceRole { get; set; }

        bool IsDuplicated { get; set; }

        bool IsMerged { get; set; }

        bool IsSnmpAvailable { get; set; }

        bool IsIpForwardingActive { get; set; }

        /// <summary>
        /// MAC of the gateway through which a device in another subnet is reached.
        /// </summary>
        string RoutingGatewayMac { get; set; }

        IScannerArData ArData { get; set; }

        IScannerWirelessData ScannerWirelessData { get; set; }

        IScannerImRecordConfiguration ScannerImRecordConfiguration { get; set; }

        IEnumerable<IScannerInterface> ScannerInterfaces { get; }

        IEnumerable<IScannerModule> ScannerModules { get; }

        IEnumerable<IScannerApiEntry> ScannerApiEntries { get; }

        IEnumerable<IScannerDiagnosticEntry> ScannerDiagnosticEntries { get; }

        IScannerPort GetPort(IScannerPort port);

        IScannerPort GetPortByGlobalIndex(int portGlobalIndex);

        void RemovePort(IScannerPort port);

        /// <summary>
        /// Removes and adds ports in one step.
        /// </summary>
        void ChangePorts(IList<IScannerPort> removedPorts, IList<IScannerPort> addedPorts);

        void AddModule(IScannerModule module);

        void ClearModules();

        void AddDiagnosticEntry(IScannerDiagnosticEntry entry);

        void RemoveDiagnosticEntry(IScannerDiagnosticEntry entry);

        void SetControlInterface(IScannerDeviceControl deviceControl);

        /// <summary>
        /// Makes the given interface the one through which the device is addressed.
        /// </summary>
        void SetControlToPnInterface(IScannerInterface pnInterface);

        void UpdateDeviceName();

        IScannerAmInfo ScannerAmInfo { get; set; }

        IScannerProfiEnergyData ProfiEnergy { get; set; }

        void AddApiEntry(IScannerApiEntry apiEntry);

        void RemoveModule(IScannerModule module);
    }
}
