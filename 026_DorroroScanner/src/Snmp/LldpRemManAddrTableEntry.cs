/*
 * One row of remote management address data: an entry index, the address string and its subtype
 * code.
 */
namespace Dorroro.Scanner.Snmp
{
    #region Using directives

    #endregion

    public class LldpRemManAddrTableEntry
    {
        public string EntryIndex { get; set; }

        public string LldpRemManAddr { get; set; }

        public int LldpRemManAddrSubtype { get; set; }
    }
}
