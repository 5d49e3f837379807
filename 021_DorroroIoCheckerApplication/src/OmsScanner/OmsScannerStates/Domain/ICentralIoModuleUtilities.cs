/*
 * Bundles a settable interface alias, network adapter, scanner domain factory and two callbacks,
 * one for finishing and one for failing, into a single set of dependencies.
 */
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain
{
    using System;

    public interface ICentralIoModuleUtilities
    {
        string PGPCInterfaceAlias { get; set; }

        INetworkAdapter NetworkAdapter { get; set; }

        IScannerDomainFactory DomainFactory { get; set; }

        Action IsFinishedAction { get; set; }

        Action IsFailedAction { get; set; }
    }
}
