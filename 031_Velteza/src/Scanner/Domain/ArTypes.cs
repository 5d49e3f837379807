namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The type of an application relation, by its PROFINET code.
    /// </summary>
    public enum ArTypes
    {
        ArAssociative = 0x0000,
        IOCARSingle = 0x0001,
        AR_TYPE_SUPERVISOR_AR_IE = 0x0006,
        IOCARSingleRTC3 = 0x0010,
        S2 = 0x0020
    }
}
