namespace Velteza.Scanner.Common.Interfaces
{
    /// <summary>
    /// The scanner part that reads controllers over OMS; the IO check switches it off while it
    /// holds a controller's OMS session.
    /// </summary>
    public interface IOmsScannerManager
    {
        bool IsScanningEnabled { get; set; }
    }
}
