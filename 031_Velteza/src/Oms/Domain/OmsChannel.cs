namespace Velteza.Oms.Domain
{
    using Velteza.Gsdml.Domain;

    /// <summary>
    /// A channel of a configured submodule: a bit or a value at a byte offset of the submodule's
    /// input or output data.
    /// </summary>
    public class OmsChannel
    {
        public uint SlotNumber { get; set; }

        public uint SubslotNumber { get; set; }

        public bool IsOutput { get; set; }

        public bool IsBit { get; set; }

        public uint ByteOffset { get; set; }

        public uint BitOffset { get; set; }

        public ModuleParameterDataType DataType { get; set; }

        /// <summary>
        /// Length of a value channel in bytes.
        /// </summary>
        public uint Length { get; set; }
    }

    /// <summary>
    /// Positions of a CPU's mode switch, as <c>GetCpuSwitchMode</c> reads them.
    /// </summary>
    public enum CpuSwitchStateEnum
    {
        OtherState = 0,
        Run = 1,
        Stop = 2,
    }
}
