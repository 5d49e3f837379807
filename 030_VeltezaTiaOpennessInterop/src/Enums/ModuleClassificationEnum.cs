namespace Velteza.Tia.Openness.Interop.Enums
{
    /// <summary>
    /// None is 0 and is the default when the attribute is missing.
    /// </summary>
    public enum ModuleClassificationEnum
    {
        None,
        CPU,
        HM,

        /// <summary>
        /// Module that controls an IO system, for example a communication processor.
        /// </summary>
        IOController,

        /// <summary>
        /// Head module of a distributed device.
        /// </summary>
        Devices,

        /// <summary>
        /// CPU of a network device.
        /// </summary>
        NetCPU
    }
}
