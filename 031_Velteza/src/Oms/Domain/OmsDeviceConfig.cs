namespace Velteza.Oms.Domain
{
    using System.Collections.Generic;

    using Velteza.Gsdml.Domain;

    /// <summary>
    /// The configuration that an OMS session downloads to a CPU: its modules, their submodules with
    /// IO lengths, parameter records and channels.
    /// </summary>
    public class OmsDeviceConfig
    {
        public string Name { get; set; }

        public List<OmsModuleConfig> Modules { get; } = new List<OmsModuleConfig>();
    }

    public class OmsModuleConfig
    {
        public string Name { get; set; }

        public string OrderNumber { get; set; }

        public uint ModuleIdentNumber { get; set; }

        public uint SlotNumber { get; set; }

        public List<OmsSubmoduleConfig> Submodules { get; } = new List<OmsSubmoduleConfig>();
    }

    public class OmsSubmoduleConfig
    {
        public string Name { get; set; }

        public uint SubslotNumber { get; set; }

        public uint SubmoduleIdentNumber { get; set; }

        public ushort InputLength { get; set; }

        public ushort OutputLength { get; set; }

        public Dictionary<uint, byte[]> ParameterRecords { get; set; } = new Dictionary<uint, byte[]>();

        /// <summary>
        /// The channels in the order of the submodule's data: inputs first, then outputs.
        /// </summary>
        public List<OmsChannelConfig> Channels { get; set; } = new List<OmsChannelConfig>();
    }

    /// <summary>
    /// A value channel of a data type and byte length, or one bit of a data item.
    /// </summary>
    public class OmsChannelConfig
    {
        public OmsChannelConfig(ModuleParameterDataType dataType, uint length, bool isOutput)
        {
            DataType = dataType;
            Length = length;
            IsOutput = isOutput;
        }

        public OmsChannelConfig(byte bitNumber, bool isOutput)
        {
            IsBit = true;
            BitNumber = bitNumber;
            IsOutput = isOutput;
        }

        public ModuleParameterDataType DataType { get; }

        public uint Length { get; }

        public bool IsOutput { get; }

        public bool IsBit { get; }

        /// <summary>
        /// The bit's number within its data item.
        /// </summary>
        public byte BitNumber { get; }
    }
}
