/*
 * One XPnoRem row, keyed by remote table index and local port number, carrying a string value.
 */
namespace Dorroro.Scanner.Snmp
{
    #region Using directives

    #endregion

    public class LldpXPnoRemTableEntry
    {
        public int LldpRemLocalPortTableIndex { get; set; }

        public int LldpRemLocalPortNum { get; set; }

        public string LldpXPnoRemPortNoS { get; set; }
    }
}
