namespace Velteza.Network.Communication.PacketCommunication.Builders
{
    /// <summary>
    /// Block qualifier of a DCP reset to factory: the reset mode shifted left by one.
    /// </summary>
    public enum BuilderResetType : ushort
    {
        ResetApplicationData = 0x0002,
        ResetCommunicationParameter = 0x0004,
        ResetEngineeringParameter = 0x0006,
        ResetAllData = 0x0008,
        ResetDevice = 0x0010,
        ResetAndRestoreData = 0x0012
    }
}
