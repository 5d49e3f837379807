/*
 * Bundles the state available to SNMP processing: the data manager and settings, plus tables for
 * ports, Wi-Fi, remote points, interface MAC addresses, and wired and wireless interface
 * descriptions.
 */
namespace Dorroro.Scanner.Snmp.SnmpProcessing.Domain {
    using Dorroro.Scanner.DataStructures;
    using Dorroro.Scanner.Infrastructure;

    public interface ISnmpScanData {
        ScannerDataManager DataManager { get; }
        ScannerSettings ScannerSettings { get; }
        PortTable Ports { get; }
        WiFiTable WiFiTable { get; }
        RemotePointsTable RemotePoints { get; }
        SnmpIfDescTable IfDescTable { get; }
        MacAddressTable IfMacAddresses { get; }
        /// <summary>
        /// Wireless interface descriptions use the same table type as the wired ones but are held
        /// separately.
        /// </summary>
        SnmpIfDescTable WirelessIfDescTable { get; }
    }
}
