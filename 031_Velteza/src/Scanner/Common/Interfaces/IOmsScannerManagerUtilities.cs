namespace Velteza.Scanner.Common.Interfaces
{
    using System;
    using System.Collections.Generic;

    using Velteza.Common.Base;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// What the host gives the OMS scanner: when to read, which devices, the PG/PC interface to
    /// read them through and the factory of the modules it finds.
    /// </summary>
    public interface IOmsScannerManagerUtilities
    {
        /// <summary>
        /// Raised when the host's scanner has finished a cycle and the controllers may be read.
        /// </summary>
        event EventHandler ScanRequested;

        /// <summary>
        /// The devices of the host's online topology.
        /// </summary>
        IEnumerable<IScannerDevice> Devices { get; }

        IScannerDomainFactory DomainFactory { get; }

        string PgPcInterfaceAlias { get; }

        /// <summary>
        /// Succeeds when the PG/PC interface driver is installed in a version the OMS stack takes.
        /// </summary>
        Result IsPgPcAvailable();
    }
}
