namespace Velteza.Scanner.Processing.DataProcessors.Factories
{
    using System.Collections.Generic;

    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Handlers;

    /// <summary>
    /// Creates the processors of the processing manager. The IO-Link vendor names and the
    /// diagnosis texts are for the record processors, which are not written yet (see README).
    /// </summary>
    public class PnioProcessorFactory
    {
        public PnioProcessorFactory(IIoLinkVendorManager ioLinkVendorManager, IDiagnosticDataManager diagnosticDataManager)
        {
        }

        public IEnumerable<IProcessingHandler> Create(IScannerDomainFactory domainFactory)
        {
            return new List<IProcessingHandler> { new DcpRequestHandler() };
        }
    }
}
