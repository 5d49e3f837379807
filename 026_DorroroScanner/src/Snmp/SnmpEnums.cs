/*
 * Enumerates the SNMP objects the scanner tracks, the phases of SNMP reading and two phase types.
 */
namespace Dorroro.Scanner.Snmp {
    /// <summary>
    /// Members take implicit values from 0 upward, so inserting one shifts every later value
    /// wherever these are stored or cast as integers.
    /// </summary>
    public enum SnmpOid {
        LldpLocChassisIdSubtype,
        LldpLocChassisId,
        LldpLocPortNum,
        LldpLocPortIdSubtype,
        LldpPortId,
        LldpPortDesc,
        IfDesc,
        LldpLocManAddrSubtype,
        LldpLocManAddr,
        LldpConfigManAddrPortsTxEnable,
        LldpRemChassisIdSubtype,
        LldpRemChassisId,
        LldpRemPortId,
        LldpLocPortNos,
        LldpRemLocalPortNum,
        LldpRemPortIdSubtype,
        LldpRemPortNos,
        LldpRemManAddrSubtype,
        LldpRemManAddr,
        LldpLpdVal,
        SysDescr,
        IpAdEntIfIndex,
        IpAdEntNetMask,
        LldpLocPortMauType,
        IfInErrors,
        IfOperStatus,
        IfInOctets,
        IfOutOctets,
        IfPhysAddress,
        LldpFrameErrors,

        SnMspsWlanCurrentConnectionMacAddress
    }

    /// <summary>
    /// Controller is 0 and Details is 4, following declaration order.
    /// </summary>
    public enum SnmpPhase {
        Controller,
        Interfaces,
        Topology,
        Wireless,
        Details
    }
    public enum SnmpPhaseType {
        Hybrid,
        Ted
    }
}
