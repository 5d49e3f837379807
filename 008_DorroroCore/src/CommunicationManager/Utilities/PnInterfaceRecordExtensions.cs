namespace Dorroro.Core.CommunicationManager
{
    using System;

    using Dorroro.Domain;
    using Dorroro.Domain.Interfaces;

    using Velteza.Scanner.Domain;

    /// <summary>
    /// Record access of a device or interface as the record readers and writers ask for it: each
    /// goes to the scanner through the control of the device, addressed by the device's MAC.
    /// </summary>
    public static class PnInterfaceRecordExtensions
    {
        /// <summary>
        /// Every method here throws InvalidOperationException when the device is not a Device with
        /// an IDeviceControl. The overloads with parameter objects pass only ChassisId.
        /// </summary>
        public static void ReadRecord(this IPnInterfaceBase device, IRecordParameters parameters) => Control(device).ReadRecord(device.ChassisId, parameters);

        /// <summary>
        /// In the default unchecked context the ushort casts keep the low 16 bits, so 65536 arrives
        /// as 0.
        /// </summary>
        public static void ReadRecord(this IPnInterfaceBase device, int api, int slot, int subslot, int index, int length, string tracePath, FrameCallback callback,
            bool keepConnection, bool forceRefresh, string arUuid) =>
            Control(device).ReadRecord(device.IpAddress, device.NetworkMask, (int)device.Role, (ushort)device.DeviceID, (ushort)device.ManufacturerID, device.ChassisId,
                (ushort)api, (ushort)slot, (ushort)subslot, (ushort)index, tracePath, callback, keepConnection, forceRefresh, (ushort)length, arUuid);

        public static void ReadImplicitRecord(this IPnInterfaceBase device, IRecordParameters parameters) => Control(device).ReadImplicit(device.ChassisId, parameters);

        /// <summary>
        /// Unlike ReadRecord, no length is sent.
        /// </summary>
        public static void ReadImplicitRecord(this IPnInterfaceBase device, int api, int slot, int subslot, int index, string tracePath, FrameCallback callback, bool forceRefresh) =>
            Control(device).ImplicitRead(device.IpAddress, device.NetworkMask, (int)device.Role, (ushort)device.DeviceID, (ushort)device.ManufacturerID, device.ChassisId,
                (ushort)api, (ushort)slot, (ushort)subslot, (ushort)index, tracePath, callback, forceRefresh);

        public static void WriteRecord(this IPnInterfaceBase device, IRecordParameters parameters) => Control(device).WriteRecord(device.ChassisId, parameters);

        /// <summary>
        /// recordData is handed on as given.
        /// </summary>
        public static void WriteRecord(this IPnInterfaceBase device, int api, int slot, int subslot, int index, string tracePath, FrameCallback callback, byte[] recordData,
            bool keepConnection, bool waitForFack, string arUuid) =>
            Control(device).WriteRecord(device.IpAddress, device.NetworkMask, (int)device.Role, (ushort)device.DeviceID, (ushort)device.ManufacturerID, device.ChassisId,
                (ushort)api, (ushort)slot, (ushort)subslot, (ushort)index, tracePath, callback, recordData, keepConnection, waitForFack, arUuid);

        public static void SendConnect(this IPnInterfaceBase device, string tracePath, FrameCallback callback, string arUuid) =>
            Control(device).SendConnect(device.ChassisId, tracePath, callback, arUuid);

        public static void SendRelease(this IPnInterfaceBase device, string tracePath, FrameCallback callback, bool keepTrace, string arUuid) =>
            Control(device).SendRelease(device.ChassisId, tracePath, callback, keepTrace, arUuid);

        /// <summary>
        /// Drops a callback whose answer is no longer awaited.
        /// </summary>
        public static void DiscardCallback(this IPnInterfaceBase device, FrameCallback callback) => Control(device).DiscardCallback(callback);

        /// <summary>
        /// The control that the scanner gave the device when it found it.
        /// </summary>
        private static IDeviceControl Control(IPnInterfaceBase device) =>
            (device as Device)?.DeviceControl as IDeviceControl ?? throw new InvalidOperationException("The device has no control to reach it through.");
    }
}
