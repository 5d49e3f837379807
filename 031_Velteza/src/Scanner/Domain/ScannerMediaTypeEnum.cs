namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The medium of a port.
    /// </summary>
    public enum ScannerMediaTypeEnum
    {
        Unknown,
        Copper,
        FiberOptic
    }
}
