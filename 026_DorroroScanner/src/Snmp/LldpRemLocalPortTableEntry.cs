/*
 * One row of data about a remote neighbour seen on a local port: table index, local port number,
 * and the neighbour's chassis and port identifiers with their subtypes.
 */
namespace Dorroro.Scanner.Snmp
{
    #region Using directives

    

    #endregion

    public class LldpRemLocalPortTableEntry
    {
        public int LldpRemLocalPortTableIndex { get; set; }

        public int LldpRemLocalPortNum { get; set; }

        public int LldpRemChassisIdSubtype { get; set; }
        
        public string LldpRemChassisId { get; set; }

        public int LldpRemPortIdSubtype { get; set; }

        public string LldpRemPortId { get; set; }
    }
}
