namespace Velteza.Scanner.Processing.Factories
{
    using System.Collections.Generic;
    using System.Linq;

    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Handlers;

    /// <summary>
    /// Finds the handler of a request among the processors given.
    /// </summary>
    public class ProcessingHandlersFactory
    {
        private readonly List<IProcessingHandler> handlers;

        public ProcessingHandlersFactory(IEnumerable<IProcessingHandler> processors)
        {
            this.handlers = processors.ToList();
        }

        public IProcessingHandler GetHandler(ICommunicationRequestParameters parameters)
        {
            return this.handlers.FirstOrDefault(h => h.CanHandle(parameters));
        }
    }
}
