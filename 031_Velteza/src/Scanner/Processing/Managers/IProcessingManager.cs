namespace Velteza.Scanner.Processing.Managers
{
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;

    /// <summary>
    /// Runs communication requests against devices and reports each one through the callbacks of
    /// its parameters.
    /// </summary>
    public interface IProcessingManager
    {
        /// <summary>
        /// Builds the domain objects that processed answers are filled into.
        /// </summary>
        IScannerDomainFactory DomainFactory { get; }

        /// <summary>
        /// Queues the request; it is sent in the order of its priority.
        /// </summary>
        void ProcessRequest(ICommunicationRequestParameters parameters);
    }
}
