namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The error a device reports to a PROFIenergy command, by its code.
    /// </summary>
    public enum ProfiEnergyError
    {
        None = 0x00,
        InvalidServiceRequestId = 0x01,
        InvalidModifier = 0x02,
        InvalidDataStructureIdentifierRq = 0x03,
        InvalidDataStructureIdentifierRs = 0x04,
        NoEnergySavingModeSupported = 0x05,
        ResponseTooLong = 0x06,
        InvalidBlockHeader = 0x07,
        NoSuitableEnergySavingMode = 0x50,
        TimeNotSupported = 0x51,
        ImpermissiblePeModeId = 0x52,
        NoSwitchInOperate = 0x53,
        ServiceTemporarilyNotAvailable = 0x54
    }
}
