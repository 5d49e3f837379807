namespace Dorroro.Common.Interfaces
{
    using Velteza.Common.Base;

    /// <summary>
    /// The PG/PC package settings and dialogs of the SNMP driver check; the PG/PC checker is resolved for this type.
    /// </summary>
    public interface IMissingSnmpPgPcUtilities : IPgPcCheckerUtilities
    {
    }
}
