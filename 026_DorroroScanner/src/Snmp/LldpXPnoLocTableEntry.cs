/*
 * One XPnoLoc row: a local port number paired with a string value.
 */
namespace Dorroro.Scanner.Snmp
{
   #region Using directives
        

    #endregion

    public class LldpXPnoLocTableEntry
    {
        public int LldpLocPortNum { get; set; }

        public string LldpXPnoLocPortNoS { get; set; }
    }
}
