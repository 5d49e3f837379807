/*
 * Extends the scanner device-control contract with per-device calls addressed by MAC or IP
 * address: station name and IP configuration, resets, flashing, wake-on-LAN, connect and release,
 * record reads and writes, and SNMP get-next requests. Every method declared here returns void.
 * Results can reach the caller only through the DcpCallback, FrameCallback or SnmpCallback passed
 * in, and the methods without a callback parameter give nothing back. ReadRecord and WriteRecord
 * each have two overloads: one takes the full addressing list, the other a chassis id plus an
 * IRecordParameters bundle.
 */
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain.Interfaces
{
    public interface IDeviceControl : IScannerDeviceControl
    {
        void ConfigureIPAddress(string mac, string ip, string subnet, string gateway, bool permanent, bool useDhcp, DhcpIdentificationType dhcpIdent, string clientId, DcpCallback dcpCallback);

        void ConfigureNameOfStation(string mac, string name, bool permanent, DcpCallback dcpCallback);

        void ConfigureAll(string mac, string ip, string subnet, string gateway, string name, bool permanent, bool useDhcp, DhcpIdentificationType dhcpIdent, string clientId, DcpCallback dcpCallback);

        void FactoryReset(string mac);

        void ResetToFactory(string mac, short param);

        void FlashDevice(string mac);

        void FlashStop(string mac);

        void ImplicitRead(string ip, string networkMask, int role, ushort deviceId, ushort vendorId, string mac, ushort api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback fnDelegate, bool forceRefresh = false);

        void ReadRecord(string ip, string networkMask, int role, ushort deviceId, ushort vendorId, string mac, ushort api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback fnDelegate, bool keepConnection, bool forceRefresh = false, ushort length = 0, string arUuid = "");

        void WriteRecord(string ip, string networkMask, int role, ushort deviceId, ushort vendorId, string mac, ushort api, ushort slot, ushort subslot, ushort index, string tracePath, FrameCallback fnDelegate, byte[] recordData, bool keepConnection, bool waitForFack = true, string arUuid = "");

        void SendConnect(string mac, string tracePath, FrameCallback frameCallback, string arUuid = "");

        void SendRelease(string mac, string tracePath, FrameCallback frameCallback, bool keepTrace = false, string arUuid = "");

        void WakeOnLan(string mac);

        /// <summary>
        /// Takes the same FrameCallback type that the frame-based calls above accept, so a delegate
        /// handed to one of them can later be passed here.
        /// </summary>
        void DiscardCallback(FrameCallback callback);

        void GetNextSnmp(string ipAddress, string oid, SnmpCallback snmpCallback);

        void GetNextSubtreeSnmp(string ipAddress, string oid, SnmpCallback snmpCallback);

        void ReadImplicit(string chassisId, IRecordParameters parameters);

        void ReadRecord(string chassisId, IRecordParameters parameters);

        void WriteRecord(string chassisId, IRecordParameters parameters);
    }
}
