using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Domain
{
    /// <summary>
    /// Settings for library scanner.
    /// </summary>
    public class DorroroScannerSettings : IScannerLldpSettings
    {
        #region IScannerLldpSettings implementation

        /// <summary>
        /// Port ID (End Point User Defined ID) for LLDP telegram
        /// </summary>
        public string LldpPortId => "port-001";

        /// <summary>
        /// Time to live (sec) after LLDP discharge.
        /// </summary>
        public ushort LldpTimeToLive => 20;

        /// <summary>
        /// Port Description for LLDP telegram.
        /// </summary>
        public string LldpPortDescription => "Local LAN Card";

        /// <summary>
        /// System Description for LLDP telegram.
        /// </summary>
        public string LldpSystemDescription => "DORRORO PC";

        #endregion
    }
}
