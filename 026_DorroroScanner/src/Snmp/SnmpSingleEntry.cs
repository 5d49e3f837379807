namespace Dorroro.Scanner.Snmp
{
    /// <summary>
    /// One decoded SNMP variable: its OID, the name from the OID table, the type and the value as
    /// text, and the encoded value as hex.
    /// </summary>
    public class SnmpSingleEntry
    {
        public string Oid { get; set; }

        public string OidName { get; set; }

        public string Type { get; set; }

        public string Content { get; set; }

        public string ContentBytes { get; set; }
    }
}
