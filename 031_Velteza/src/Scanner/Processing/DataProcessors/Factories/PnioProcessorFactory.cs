namespace Velteza.Scanner.Processing.DataProcessors.Factories
{
    using System.Collections.Generic;

    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Handlers;

    /// <summary>
    /// Creates the processors of the processing manager: DCP requests and implicit record reads.
    /// It keeps the IO-Link vendor names and the diagnosis texts for the processors that turn
    /// records into domain objects; neither of the two it creates now needs them.
    /// </summary>
    public class PnioProcessorFactory
    {
        private readonly IIoLinkVendorManager ioLinkVendorManager;
        private readonly IDiagnosticDataManager diagnosticDataManager;

        public PnioProcessorFactory(IIoLinkVendorManager ioLinkVendorManager, IDiagnosticDataManager diagnosticDataManager)
        {
            this.ioLinkVendorManager = ioLinkVendorManager;
            this.diagnosticDataManager = diagnosticDataManager;
        }

        public IEnumerable<IProcessingHandler> Create(IScannerDomainFactory domainFactory)
        {
            return new List<IProcessingHandler> { new DcpRequestHandler(), new ImplicitReadHandler() };
        }
    }
}
