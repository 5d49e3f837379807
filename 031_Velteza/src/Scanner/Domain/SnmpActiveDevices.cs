namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// Which devices an SNMP phase reads.
    /// </summary>
    public enum SnmpActiveDevices
    {
        None,
        All,
        ControllersOnly,
        InterfaceControllers,
        HmiOnly,
        IpVlan,
        Snmp
    }
}
