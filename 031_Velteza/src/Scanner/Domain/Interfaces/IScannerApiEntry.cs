namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// An application process identifier a device supports.
    /// </summary>
    public interface IScannerApiEntry
    {
        uint Api { get; set; }
    }
}
