/*
 * Carries the settings and callbacks shared by every state in one scan tree: the network adapter,
 * the scanner domain factory, the PG/PC interface alias and optional finish and fail actions.
 */
using System;
using Dorroro.Utilities;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.IoCheckerApplication.OmsScanner.OmsScannerStates.Domain
{
    public class CentralIoModuleUtilities : ICentralIoModuleUtilities
    {
        public CentralIoModuleUtilities()
        {
            // Default alias, used unless a caller replaces it; CentralIoScannerManager replaces it
            // with DorroroPgPc.PGPCAlias.
            this.PGPCInterfaceAlias = "Dorroro IO Test"; 
        }

        public Action IsFinishedAction { get; set; }
        public Action IsFailedAction { get; set; }
        public INetworkAdapter NetworkAdapter { get; set; }
        public string PGPCInterfaceAlias { get; set; }
        public IScannerDomainFactory DomainFactory { get; set; }
    }
}
