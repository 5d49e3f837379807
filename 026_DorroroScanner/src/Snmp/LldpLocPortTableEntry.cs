/*
 * One row of local port data: table index, port number, port identifier and its subtype.
 */
namespace Dorroro.Scanner.Snmp
{
    #region Using directives

    

    #endregion

    public class LldpLocPortTableEntry
    {
        public LldpLocPortTableEntry()
        {
            // The port identifier starts as an empty string rather than null, so it can be read
            // before any value is set.
            this.LldpLocPortId = string.Empty;
        }

        public int LldpLocPortTableIndex { get; set; }

        public int LldpLocPortNum { get; set; }

        public string LldpLocPortId { get; set; }

        public int LldpLocPortIdSubtype { get; set; }
    }  
}
