/*
 * Holds the per-scan state that all SNMP processors share: the data manager, the settings, and
 * lookup tables for ports, Wi-Fi data, remote points, interface descriptions and interface MAC
 * addresses. The constructor builds every table at once. The port and Wi-Fi tables receive the
 * data manager's PdRealDataDict, so they work on the manager's data rather than on a copy made
 * here.
 */
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.DataStructures;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Domain
{
    public class SnmpScanData : ISnmpScanData
    {
        public SnmpScanData(Dorroro.Scanner.Infrastructure.ScannerDataManager dataManager, Dorroro.Scanner.Infrastructure.ScannerSettings scannerSettings)
        {
            DataManager = dataManager;
            ScannerSettings = scannerSettings;
            RemotePoints = new RemotePointsTable(dataManager);
            IfDescTable = new SnmpIfDescTable();
            IfMacAddresses = new MacAddressTable();
            // A second SnmpIfDescTable instance, separate from IfDescTable, so wireless
            // descriptions do not mix with the wired ones.
            WirelessIfDescTable = new SnmpIfDescTable();
            // IfDescTable must already be assigned, because the port table gets that same
            // instance; moving this line above it would pass null.
            Ports = new PortTable(dataManager.PdRealDataDict, IfDescTable);
            WiFiTable = new WiFiTable(dataManager.PdRealDataDict);
        }

        public ScannerDataManager DataManager
        {
            get; private set;
        }

        public ScannerSettings ScannerSettings
        {
            get; private set;
        }



        public PortTable Ports
        {
            get; private set;
        }

        public WiFiTable WiFiTable
        {
            get; private set;
        }

        public RemotePointsTable RemotePoints
        {
            get; private set;
        }

        public SnmpIfDescTable IfDescTable
        {
            get; private set;
        }

        public MacAddressTable IfMacAddresses
        {
            get; private set;
        }

        public SnmpIfDescTable WirelessIfDescTable
        {
            get; private set;
        }
    }
}
