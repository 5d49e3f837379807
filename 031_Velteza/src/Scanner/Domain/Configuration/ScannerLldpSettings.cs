namespace Velteza.Scanner.Domain.Configuration
{
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// What the PC says about itself in its LLDP frames: by default the values the product's
    /// scanner sends.
    /// </summary>
    public class ScannerLldpSettings : IScannerLldpSettings
    {
        public string LldpPortId { get; set; } = "port-001";

        public ushort LldpTimeToLive { get; set; } = 20;

        public string LldpPortDescription { get; set; } = "Local LAN Card";

        public string LldpSystemDescription { get; set; } = "DORRORO PC";
    }
}
