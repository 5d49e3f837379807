// ReSharper disable InconsistentNaming

namespace Dorroro.Scanner.Snmp.OidLists {
    /// <summary>
    /// Not every constant has a matching SnmpOid member: IpForwarding and Dot11DesiredSSID have
    /// none.
    /// </summary>
    public static class OidValues {
        /// <summary>
        /// These come from the LLDP local port table, whose rows are indexed by local port number.
        /// </summary>
        public const string LldpPortId = "1.0.8802.1.1.2.1.3.7.1.3";
        public const string LldpPortDesc = "1.0.8802.1.1.2.1.3.7.1.4";
        /// <summary>
        /// Table columns such as IfDesc are prefixes: an SNMP walk returns one OID per row with the
        /// row index appended, so interface 3 answers at IfDesc plus ".3".
        /// </summary>
        public const string IfDesc = "1.3.6.1.2.1.2.2.1.2";
        /// <summary>
        /// Remote entries come from the LLDP remote table, whose rows are indexed by time mark,
        /// local port number and remote index.
        /// </summary>
        public const string LldpRemChassisIdSubtype = "1.0.8802.1.1.2.1.4.1.1.4";
        public const string LldpRemChassisId = "1.0.8802.1.1.2.1.4.1.1.5";
        public const string LldpRemPortId = "1.0.8802.1.1.2.1.4.1.1.7";
        public const string LldpRemPortNos = "1.0.8802.1.1.2.1.5.3791.1.3.1.1.6";
        public const string LldpLocPortNos = "1.0.8802.1.1.2.1.5.3791.1.2.1.1.6";
        public const string LldpLocPortMauType = "1.0.8802.1.1.2.1.5.4623.1.2.1.1.4";
        public const string IfOperStatus = "1.3.6.1.2.1.2.2.1.8";
        public const string IfPhysAddress = "1.3.6.1.2.1.2.2.1.6";
        /// <summary>
        /// IpForwarding and SysDescr are scalar objects, so their single instance is read at the
        /// prefix plus ".0".
        /// </summary>
        public const string IpForwarding = "1.3.6.1.2.1.4.1";
        public const string LldpLpdVal = "1.0.8802.1.1.2.1.5.3791.1.2.1.1.1";
        public const string SysDescr = "1.3.6.1.2.1.1.1";
        public const string IpAdEntIfIndex = "1.3.6.1.2.1.4.20.1.2";
        public const string IpAdEntNetMask = "1.3.6.1.2.1.4.20.1.3";
        public const string Dot11DesiredSSID = "1.2.840.10036.1.1.1.9";

        public const string SnMspsWlanCurrentConnectionMacAddress =
            "1.3.6.1.4.1.4329.20.1.1.1.1.27.1.4.3.1.1.4";
    }
}
