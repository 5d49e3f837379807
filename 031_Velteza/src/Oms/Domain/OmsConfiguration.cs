namespace Velteza.Oms.Domain
{
    using System;

    using Velteza.Common.Oms;

    /// <summary>
    /// Where an OMS session connects: the network adapter, the CPU's IP address and the PG/PC
    /// interface alias; a read-only session only reads the CPU.
    /// </summary>
    public class OmsConfiguration
    {
        public OmsConfiguration(string adapterDescription, string ipAddress, string pgPcInterfaceAlias, bool readOnly = true)
        {
            AdapterDescription = adapterDescription;
            IpAddress = ipAddress;
            PgPcInterfaceAlias = pgPcInterfaceAlias;
            ReadOnly = readOnly;
        }

        public string AdapterDescription { get; }

        public string IpAddress { get; }

        public string PgPcInterfaceAlias { get; }

        public bool ReadOnly { get; }

        /// <summary>
        /// Told each phase the session goes through.
        /// </summary>
        public Action<OmsPhaseStatusArgs> StatusAction { get; set; }

        /// <summary>
        /// Asked for the password when the CPU wants a legitimation.
        /// </summary>
        public Func<OmsLegitimateActionResult> LegitimateAction { get; set; }
    }

    public class OmsPhaseStatusArgs : EventArgs
    {
        public OmsPhaseStatusArgs(OmsPhaseStatus status)
        {
            Status = status;
        }

        public OmsPhaseStatus Status { get; }
    }
}
