namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// What the scanner PC says about itself in its LLDP frames.
    /// </summary>
    public interface IScannerLldpSettings
    {
        string LldpPortId { get; }

        ushort LldpTimeToLive { get; }

        string LldpPortDescription { get; }

        string LldpSystemDescription { get; }
    }
}
