namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// Where the I&amp;M records of a device are read.
    /// </summary>
    public interface IScannerImRecordConfiguration
    {
        ushort SlotNumber { get; set; }

        ushort SubslotNumber { get; set; }
    }
}
