namespace Velteza.Network.Controller.Domain
{
    using System.Collections.Generic;

    using Velteza.Common.Base;
    using Velteza.Network.Profinet.Configurations.Domain;
    using Velteza.Network.Profinet.Domain.Parameters;
    using Velteza.Network.Profinet.Domain.Parameters.Pnio;

    /// <summary>
    /// An IO device as the controller drives it.
    /// </summary>
    public interface IProfinetDevice
    {
        IProfinetDeviceConfiguration Configuration { get; }

        bool IsConnected { get; }

        /// <summary>
        /// The inputs of a submodule from the last cycle, with their provider status.
        /// </summary>
        Result<IDeviceIoDataSubmodule> GetInputIoData(uint api, ushort slot, ushort subslot);

        /// <summary>
        /// The outputs of a submodule; the data set there goes out with the next cycle.
        /// </summary>
        Result<IDeviceIoDataSubmodule> GetOutputIoData(uint api, ushort slot, ushort subslot);

        /// <summary>
        /// Reads a record over the AR; the answer goes to the parameters' callbacks. Returns the
        /// parameters the callbacks are given.
        /// </summary>
        IRequestParameters ReadRecord(ArReadRequestParameters parameters);

        IRequestParameters WriteRecord(ArWriteRequestParameters parameters);
    }

    /// <summary>
    /// The IO data of one submodule and its status byte (IOPS of inputs, IOCS of outputs).
    /// </summary>
    public interface IDeviceIoDataSubmodule
    {
        uint Api { get; }

        ushort Slot { get; }

        ushort Subslot { get; }

        byte[] Data { get; set; }

        int Status { get; }
    }

    public class DeviceIoDataSubmodule : IDeviceIoDataSubmodule
    {
        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public byte[] Data { get; set; }

        public int Status { get; set; }
    }

    /// <summary>
    /// An alarm notification of the device.
    /// </summary>
    public interface IDeviceAlarmData
    {
        ushort AlarmType { get; }

        uint Api { get; }

        ushort Slot { get; }

        ushort Subslot { get; }

        uint ModuleIdentNumber { get; }

        uint SubmoduleIdentNumber { get; }

        ushort AlarmSpecifier { get; }
    }

    public class DeviceAlarmData : IDeviceAlarmData
    {
        public ushort AlarmType { get; set; }

        public uint Api { get; set; }

        public ushort Slot { get; set; }

        public ushort Subslot { get; set; }

        public uint ModuleIdentNumber { get; set; }

        public uint SubmoduleIdentNumber { get; set; }

        public ushort AlarmSpecifier { get; set; }
    }

    /// <summary>
    /// The ModuleDiffBlock of a connect answer: the submodules that differ from the configured
    /// ones, by API and slot.
    /// </summary>
    public interface IDeviceModuleDiffBlockData
    {
        IList<DeviceModuleDiffApi> Apis { get; }
    }

    public class DeviceModuleDiffBlockData : IDeviceModuleDiffBlockData
    {
        public IList<DeviceModuleDiffApi> Apis { get; } = new List<DeviceModuleDiffApi>();
    }

    public class DeviceModuleDiffApi
    {
        public uint Api { get; set; }

        public IList<DeviceModuleDiffModule> Modules { get; } = new List<DeviceModuleDiffModule>();
    }

    public class DeviceModuleDiffModule
    {
        public ushort Slot { get; set; }

        public uint ModuleIdentNumber { get; set; }

        /// <summary>
        /// 0 no module, 1 wrong module, 2 proper module, 3 substitute.
        /// </summary>
        public ushort ModuleState { get; set; }

        public IList<DeviceModuleDiffSubmodule> Submodules { get; } = new List<DeviceModuleDiffSubmodule>();
    }

    public class DeviceModuleDiffSubmodule
    {
        public ushort Subslot { get; set; }

        public uint SubmoduleIdentNumber { get; set; }

        public DeviceSubmoduleState SubmoduleState { get; set; }
    }

    /// <summary>
    /// SubmoduleState: ident info (bits 11-14), AR info (bits 7-10) and diagnosis (bit 6).
    /// </summary>
    public class DeviceSubmoduleState
    {
        public DeviceSubmoduleState(ushort value)
        {
            this.Value = value;
        }

        public ushort Value { get; }

        /// <summary>
        /// 0 ok, 1 substitute, 2 wrong, 3 no submodule.
        /// </summary>
        public int IdentInfo => (this.Value >> 11) & 0x0F;

        /// <summary>
        /// 0 own, 1 application ready pending, 2 superordinated locked, 3 locked by IO controller,
        /// 4 locked by IO supervisor.
        /// </summary>
        public int ArInfo => (this.Value >> 7) & 0x0F;

        public bool DiagInfo => (this.Value & 0x0040) != 0;
    }
}
