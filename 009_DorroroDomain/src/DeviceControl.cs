using System;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Domain.Interfaces;

namespace Dorroro.Domain
{
    /// <summary>
    /// Maps each domain request onto the injected INetworkScanner. It keeps no state but the
    /// scanner, so every method forwards and returns at once; results arrive only through the
    /// callbacks passed in.
    /// </summary>
    public class DeviceControl: IDeviceControl, IScannerDeviceControl
    {
        /// <summary>
        /// Scanner object for Dorroro domain
        /// </summary>
        private readonly INetworkScanner scanner;

        public DeviceControl(INetworkScanner scanner)
        {
            // The scanner is not null-checked here, so a null scanner only shows up as a
            // NullReferenceException on the first forwarded call.
            this.scanner = scanner;
        }

        /// <summary>
        /// Configures IP connection for a device.
        /// </summary>
        /// <param name="mac">Mac address of an existing device to configure.</param>
        /// <param name="ip">New IP address.</param>
        /// <param name="subnet">New Subnet mask.</param>
        /// <param name="gateway">New IP gateway.</param>
        /// <param name="permanent">Assign IP, mask and gw permanently or temporarily.</param>
        /// <param name="useDhcp">Try to retrieve IP, mask and gateway from a DHCP server if flag is true.</param>
        /// <param name="dcpCallback">DCP callback.</param>
        public void ConfigureIPAddress(string mac, string ip, string subnet, string gateway, bool permanent, bool useDhcp, DhcpIdentificationType dhcpIdent, string clientId, DcpCallback dcpCallback)
        {
            DcpParameters parameters = new DcpParameters();
            parameters.Mac = mac;
            parameters.Ip = ip;
            parameters.Permanent = permanent;
            parameters.SubnetMask = subnet;
            parameters.Gateway = gateway;
            parameters.UseDhcp = useDhcp;
            parameters.DhcpIdentificationOption = dhcpIdent;
            parameters.ClientId = clientId;
            // ParameterType tells the scanner which fields to apply; Name stays unset because only
            // the IP parameters are sent.
            parameters.ParameterType = DeviceParamsTypes.IpParameters;

            scanner.SetDeviceParameters(parameters, dcpCallback);
        }

        /// <summary>
        /// Configures name of station for a device.
        /// </summary>
        /// <param name="mac">Mac address of an existing device to configure.</param>
        /// <param name="name">New name of station.</param>
        /// <param name="permanent">Assign name permanently or temporarily.</param>
        /// <param name="dcpCallback">DCP callback.</param>
        public void ConfigureNameOfStation(string mac, string name, bool permanent, DcpCallback dcpCallback)
        {
            DcpParameters parameters = new DcpParameters();
            parameters.Mac = mac;
            parameters.Name = name;
            parameters.Permanent = permanent;
            // Only Mac, Name and Permanent are filled; the IP fields stay at their defaults
            // because ParameterType limits the request to the name.
            parameters.ParameterType = DeviceParamsTypes.NameOfStation;

            scanner.SetDeviceParameters(parameters, dcpCallback);
        }

        /// <summary>
        /// Configures both parameters, name of station and IP connection, for a device.
        /// </summary>
        /// <param name="mac">Mac address of an existing device to configure.</param>
        /// <param name="ip">New IP address.</param>
        /// <param name="subnet">New Subnet mask.</param>
        /// <param name="gateway">New IP gateway.</param>
        /// <param name="name">New name of station.</param>
        /// <param name="permanent">Assign parameters permanently or temporarily.</param>
        /// <param name="useDhcp">Try to retrieve IP, Mask and Gateway from a DHCP server if flag is true.</param>
        /// <param name="dcpCallback">DCP callback.</param>
        public void ConfigureAll(string mac, string ip, string subnet, string gateway, string name, bool permanent, bool useDhcp, DhcpIdentificationType dhcpIdent, string clientId, DcpCallback dcpCallback)
        {
            DcpParameters parameters = new DcpParameters();
            parameters.Mac = mac;
            parameters.Ip = ip;
            parameters.Permanent = permanent;
            parameters.SubnetMask = subnet;
            parameters.Gateway = gateway;
            parameters.Name = name;
            parameters.UseDhcp = useDhcp;
            parameters.DhcpIdentificationOption = dhcpIdent;
            parameters.ClientId = clientId;
            // ParameterType All sends name and IP settings together in a single request, rather
            // than two separate ones.
            parameters.ParameterType = DeviceParamsTypes.All;

            scanner.SetDeviceParameters(parameters, dcpCallback);
        }

        /// <summary>
        /// Sets device to factory state (sets IP connection and name of station to default).
        /// </summary>
        /// <param name="mac">Mac address of an existing device to reset.</param>
        public void FactoryReset(string mac)
        {
            scanner.FactoryReset(mac);
        }

        /// <summary>
        /// Performs the Reset to Factory operation on a device.
        /// </summary>
        /// <param name="mac">Mac address of an existing device to reset.</param>
        public void ResetToFactory(string mac, Int16 param)
        {
            // The cast keeps the 16-bit pattern, so -1 reaches the scanner as 0xFFFF (65535).
            // Values above Int16.MaxValue must therefore be passed as their negative equivalents.
            scanner.ResetToFactory(mac, (UInt16)param);
        }

        /// <summary>
        /// Triggers (starts) device identification.
        /// </summary>
        /// <param name="mac">Mac address of an existing device.</param>
        public void FlashDevice(string mac)
        {
            scanner.IndicateDevice(mac);
        }

        /// <summary>
        /// Stops device identification.
        /// </summary>
        /// <param name="mac">Mac address of an existing device.</param>
        public void FlashStop(string mac)
        {
            scanner.StopIndicateDevice(mac);
        }

        /// <summary>
        /// Reads a record from device in an implicit way. With no association establishment and frame registration.
        /// </summary>
        /// <param name="mac">Mac address of a device to read from.</param>
        /// <param name="api">Profinet Api address.</param>
        /// <param name="slot">Slot number.</param>
        /// <param name="subslot">Subslot number</param>
        /// <param name="index">Index requested. Defines which record need to be read.</param>
        /// <param name="frameCallback">A FrameArrived callback function.</param>
        /// <param name="forceRefresh">Disregards a cached value and force to refresh</param>
        public void ImplicitRead(string mac, UInt16 api, UInt16 slot, UInt16 subslot, UInt16 index, string tracePath, FrameCallback frameCallback, bool forceRefresh = false)
        {
            // Widening api to UInt32 never changes its value; it only matches the scanner
            // signature.
            scanner.ReadImplicit(mac, (UInt32)api, slot, subslot, index, tracePath, frameCallback, forceRefresh);
        }

        public void WriteRecord(string mac, UInt16 api, UInt16 slot, UInt16 subslot, UInt16 index, string tracePath, FrameCallback frameCallback, byte[] recordData, bool keepConnection, bool waitForFack = true, string arUuid = "")
        {
            scanner.WriteRecord(mac, (UInt32)api, slot, subslot, index, tracePath, frameCallback, recordData, keepConnection, waitForFack, arUuid);
        }

        public void ReadRecord(string mac, UInt16 api, UInt16 slot, UInt16 subslot, UInt16 index, string tracePath, FrameCallback frameCallback, bool keepConnection, string arUuid = "")
        {
            // This overload always sends forceRefresh false and length 0; use the longer overload
            // to set either.
            scanner.ReadRecord(mac, (UInt32)api, slot, subslot, index, tracePath, frameCallback, keepConnection, false, 0, arUuid);
        }

        public void DiscardCallback(FrameCallback frameCallback)
        {
            scanner.DiscardReadImplicit(frameCallback);
        }

        public void ImplicitRead(string ip, string networkMask, int role, UInt16 deviceId, UInt16 vendorId, string mac, UInt16 api, UInt16 slot, UInt16 subslot, UInt16 index, string tracePath, FrameCallback frameCallback, bool forceRefresh = false)
        {
            scanner.ReadImplicit(mac, (UInt32)api, slot, subslot, index, tracePath, frameCallback, forceRefresh);
        }

        public void ReadRecord(string ip, string networkMask, int role, UInt16 deviceId, UInt16 vendorId, string mac, UInt16 api, UInt16 slot, UInt16 subslot, UInt16 index, string tracePath, FrameCallback frameCallback, bool keepConnection, bool forceRefresh, UInt16 length = 0, string arUuid = "")
        {
            scanner.ReadRecord(mac, (UInt32)api, slot, subslot, index, tracePath, frameCallback, keepConnection, forceRefresh, length, arUuid);
        }

        public void WriteRecord(string ip, string networkMask, int role, UInt16 deviceId, UInt16 vendorId, string mac, UInt16 api, UInt16 slot, UInt16 subslot, UInt16 index, string tracePath, FrameCallback frameCallback, byte[] recordData, bool keepConnection, bool waitForFack = true, string arUuid = "")
        {
            scanner.WriteRecord(mac, (UInt32)api, slot, subslot, index, tracePath, frameCallback, recordData, keepConnection, waitForFack, arUuid);
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the argument also implements
        /// IScannerRecordParameters, as RecordParameters does. The same holds for the two lines
        /// below.
        /// </summary>
        public void WriteRecord(string mac, IRecordParameters parameters) => scanner.WriteRecord(mac, (IScannerRecordParameters)parameters);

        public void ReadRecord(string mac, IRecordParameters parameters) => scanner.ReadRecord(mac, (IScannerRecordParameters)parameters);

        public void ReadImplicit(string mac, IRecordParameters parameters) => scanner.ReadImplicit(mac, (IScannerRecordParameters)parameters);

        public void SendConnect(string mac, string tracePath, FrameCallback frameCallback, string arUuid = "") => scanner.SendConnect(mac, tracePath, frameCallback, arUuid);

        public void SendRelease(string mac, string tracePath, FrameCallback frameCallback, bool keepTrace = false, string arUuid = "") => scanner.SendRelease(mac, tracePath, frameCallback, keepTrace, arUuid);

        public void WakeOnLan(string mac)
        {
            scanner.WakeOnLan(mac);
        }

        public void GetNextSnmp(string ipAddress, string oid, SnmpCallback snmpCallback)
        {
            scanner.GetNextSnmp(ipAddress, oid, snmpCallback);
        }

        public void GetNextSubtreeSnmp(string ipAddress, string oid, SnmpCallback snmpCallback)
        {
            scanner.GetNextSubtreeSnmp(ipAddress, oid, snmpCallback);
        }
    }
}
