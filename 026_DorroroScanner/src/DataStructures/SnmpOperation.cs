/*
 * Lists two SNMP operation kinds; GetNext is 0 and GetSubtree is 1.
 */
namespace Dorroro.Scanner.DataStructures {
    public enum SnmpOperation {
        GetNext,
        GetSubtree
    }
}
