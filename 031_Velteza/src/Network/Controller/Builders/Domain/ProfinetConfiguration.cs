using System.Collections.Generic;
using Velteza.Network.Communication.PacketCommunication.Domain;

namespace Velteza.Network.Controller.Builders.Domain
{
    /// <summary>
    /// Kind of application relation a controller sets up with a device.
    /// </summary>
    public enum BuilderArTypeEnum : ushort
    {
        IOCARSingle = 0x0001,
        IOSAR = 0x0006,
        IOCARSingleUsingRtClass3 = 0x0010,
        IOCARRedundant = 0x0020
    }

    /// <summary>
    /// Data type of one IO data item, as GSDML names it.
    /// </summary>
    public enum ConfigurationParameterDataType
    {
        Bit = 0,
        BitArea = 1,
        Integer8 = 2,
        Integer16 = 3,
        Integer32 = 4,
        Integer64 = 5,
        Unsigned8 = 6,
        Unsigned16 = 7,
        Unsigned32 = 8,
        Unsigned64 = 9,
        Float32 = 10,
        Float64 = 11,
        OctetString = 12,
        VisibleString = 13,
        F_MessageTrailer4Byte = 14,
        F_MessageTrailer5Byte = 15,
        Unknown = 16
    }

    /// <summary>
    /// The IO devices that a controller configuration drives.
    /// </summary>
    public interface IProfinetConfigurationController
    {
        IList<IProfinetConfigurationDevice> Devices { get; set; }
    }

    /// <summary>
    /// One IO device with its AR, its communication relations and its modules.
    /// </summary>
    public interface IProfinetConfigurationDevice
    {
        string NameOfStation { get; set; }

        string IpAddress { get; set; }

        string SubnetMask { get; set; }

        /// <summary>
        /// The UUID of the AR the controller sets up with the device.
        /// </summary>
        Uuid ArUuid { get; set; }

        Uuid CmInitiatorObjectUuid { get; set; }

        string CmInitiatorMacAddress { get; set; }

        ushort CmInitiatorUdpRtPort { get; set; }

        string CmInitiatorStationName { get; set; }

        ushort CmInitiatorActivityTimeoutFactor { get; set; }

        ushort ControllerPort { get; set; }

        ushort InputCrFrameId { get; set; }

        ushort OutputCrFrameId { get; set; }

        ushort SendClockFactor { get; set; }

        ushort ReductionRatio { get; set; }

        uint ArProperties { get; set; }

        BuilderArTypeEnum ArType { get; set; }

        ushort RedundancyDataHoldFactor { get; set; }

        IList<IProfinetConfigurationModule> Modules { get; set; }
    }

    public interface IProfinetConfigurationModule
    {
        uint Api { get; set; }

        ushort Slot { get; set; }

        uint ModuleIdentNumber { get; set; }

        IList<IProfinetConfigurationSubmodule> Submodules { get; set; }
    }

    public interface IProfinetConfigurationSubmodule
    {
        ushort Subslot { get; set; }

        uint SubmoduleIdentNumber { get; set; }

        IList<IProfinetConfigurationRecord> Records { get; set; }

        /// <summary>
        /// The F-parameter record of a fail-safe submodule, else null.
        /// </summary>
        IProfinetConfigurationRecord FRecord { get; set; }

        IProfinetConfigurationIoData IoData { get; set; }
    }

    /// <summary>
    /// A parameter record written at start-up.
    /// </summary>
    public interface IProfinetConfigurationRecord
    {
        ushort Index { get; set; }

        byte[] Data { get; set; }
    }

    public interface IProfinetConfigurationIoData
    {
        IList<IProfinetConfigurationDataItem> Inputs { get; set; }

        IList<IProfinetConfigurationDataItem> Outputs { get; set; }
    }

    public interface IProfinetConfigurationDataItem
    {
        ConfigurationParameterDataType DataType { get; set; }

        uint Length { get; set; }
    }
}
