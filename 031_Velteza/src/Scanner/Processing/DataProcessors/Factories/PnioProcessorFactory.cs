namespace Velteza.Scanner.Processing.DataProcessors.Factories
{
    using System.Collections.Generic;

    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Handlers;

    /// <summary>
    /// Creates the processors of the processing manager: DCP requests, record accesses through an
    /// AR and implicit record reads, whose answers the record data processor fills into the domain
    /// objects with the IO-Link vendor names and the diagnosis texts.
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
            var dataProcessor = new PnioRecordDataProcessor(domainFactory, this.ioLinkVendorManager, this.diagnosticDataManager);
            return new List<IProcessingHandler> { new DcpRequestHandler(), new ArRecordHandler(), new ImplicitReadHandler(dataProcessor) };
        }
    }
}
