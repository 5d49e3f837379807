// Ignore Spelling: snmp Lldp Lpd mac Eng

namespace Dorroro.Scanner.Interfaces {
    using System.Collections.Generic;
    using Lextm.SharpSnmpLib.Messaging;
    using Dorroro.Scanner.Snmp;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Holds OID lists for controller, topology and details reads, with wireless variants for
    /// topology and details, plus a table mapping OID strings to SnmpOid values.
    /// </summary>
    public interface ISnmpProcessor {
        List<string> OidControllersList { get; }
        List<string> OidTopologyList { get; }
        List<string> OidWirelessTopologyList { get; }
        List<string> OidDetailsList { get; }
        List<string> OidWirelessDetailsList { get; }
        Dictionary<string, SnmpOid> OidTable { get; }
        void IdentifyControllers();
        void ReadTopology();
        void Refresh();
        /// <summary>
        /// Receives the OID prefix currently being read together with the device and the raw SNMP
        /// message.
        /// </summary>
        void ProcessDeviceData(IScannerDevice device, string currentOidPrefix, ISnmpMessage response);
        bool ReadNext(IScannerDevice device, SnmpPhase snmpPhase);
        void UpdateDevicePorts(IScannerDevice device, SnmpPhase phase);
        /// <summary>
        /// Works per SnmpPhase, as do ReadNext and UpdateDevicePorts.
        /// </summary>
        void ResolveDuplicatedDevices(SnmpPhase phase);
    }
}
