namespace Velteza.Scanner.Domain.Utils
{
    using System;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The maker's network scanner as the domain calls it: device settings, record access, SNMP and status.
    /// </summary>
    public interface INetworkScanner
    {
        /// <summary>
        /// Raised when the scan moves to another step.
        /// </summary>
        event EventHandler<ScannerStatusArgs> ScannerStatusChanged;

        bool IsScanning { get; }

        void SetDeviceParameters(DcpParameters parameters, DcpCallback dcpCallback);

        void FactoryReset(string mac);

        void ResetToFactory(string mac, ushort param);

        void IndicateDevice(string mac);

        void StopIndicateDevice(string mac);

        void WakeOnLan(string mac);

        void ReadImplicit(string mac, uint api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback frameCallback, bool forceRefresh);

        void ReadRecord(string mac, uint api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback frameCallback, bool keepConnection, bool forceRefresh, ushort length, string arUuid);

        void WriteRecord(string mac, uint api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback frameCallback, byte[] recordData, bool keepConnection, bool waitForFack, string arUuid);

        void ReadImplicit(string mac, IScannerRecordParameters parameters);

        void ReadRecord(string mac, IScannerRecordParameters parameters);

        void WriteRecord(string mac, IScannerRecordParameters parameters);

        void SendConnect(string mac, string tracePath, FrameCallback frameCallback, string arUuid);

        void SendRelease(string mac, string tracePath, FrameCallback frameCallback, bool keepTrace, string arUuid);

        /// <summary>
        /// Forgets a callback passed to an earlier implicit read.
        /// </summary>
        void DiscardReadImplicit(FrameCallback frameCallback);

        void GetNextSnmp(string ipAddress, string oid, SnmpCallback snmpCallback);

        void GetNextSubtreeSnmp(string ipAddress, string oid, SnmpCallback snmpCallback);
    }
}
