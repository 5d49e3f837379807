/*
 * One row of local management address data: an entry index, the address string, its subtype code
 * and a transmit-enable value.
 */
namespace Dorroro.Scanner.Snmp
{
    #region Using directives

    #endregion

    public class LldpLocManAddrTableEntry
    {
        public string EntryIndex { get; set; }

        public string LldpLocManAddr { get; set; }

        public int LldpLocManAddrSubtype { get; set; }

        public int LldpConfigManAddrPortsTxEnable { get; set; }
    }
}
