namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The link state of a port as the scanner read it.
    /// </summary>
    public enum ScannerPortState
    {
        Unknown,
        PORTSTATE_ACTIVE,
        PORTSTATE_INACTIVE,
        Tested
    }
}
