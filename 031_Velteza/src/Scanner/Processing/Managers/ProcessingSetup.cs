namespace Velteza.Scanner.Processing.Managers
{
    using Velteza.Network.Profinet.Managers;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Factories;

    /// <summary>
    /// Puts the processing manager over a PROFINET setup.
    /// </summary>
    public class ProcessingSetup
    {
        public ProcessingSetup(ProfinetSetup profinetSetup, IScannerDomainFactory domainFactory, ProcessingHandlersFactory handlersFactory)
        {
            this.ProfinetSetup = profinetSetup;
            this.ProcessingManager = new ProcessingManager(profinetSetup, domainFactory, handlersFactory);
        }

        public ProfinetSetup ProfinetSetup { get; }

        public IProcessingManager ProcessingManager { get; }
    }
}
