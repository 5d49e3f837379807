namespace Velteza.Scanner.Processing.DataProcessors.Factories
{
    using System.Collections.Generic;

    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Handlers;

    /// <summary>
    /// Creates the processors of the processing manager: DCP requests and implicit record reads.
    /// The IO-Link vendor names and the diagnosis texts are for the processors that turn records
    /// into domain objects, which are not written yet.
    /// </summary>
    public class PnioProcessorFactory
    {
        public PnioProcessorFactory(IIoLinkVendorManager ioLinkVendorManager, IDiagnosticDataManager diagnosticDataManager)
        {
        }

        public IEnumerable<IProcessingHandler> Create(IScannerDomainFactory domainFactory)
        {
            return new List<IProcessingHandler> { new DcpRequestHandler(), new ImplicitReadHandler() };
        }
    }
}
