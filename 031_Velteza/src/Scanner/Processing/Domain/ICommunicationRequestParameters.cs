namespace Velteza.Scanner.Processing.Domain
{
    using System;

    using Velteza.Network.Profinet.Domain.Parameters;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// A request to one PROFINET interface, with the callbacks that receive its outcome: exactly
    /// one of them is called.
    /// </summary>
    public interface ICommunicationRequestParameters : IRequestParameters
    {
        IScannerPnInterfaceBase ProfinetInterface { get; set; }

        /// <summary>
        /// Milliseconds to wait for the answer.
        /// </summary>
        int Timeout { get; set; }

        Action<ICommunicationResponse> CommunicationFinished { get; set; }

        Action<ICommunicationRequestParameters> CommunicationFailure { get; set; }

        Action<ICommunicationRequestParameters> CommunicationTimedOut { get; set; }

        Action<ICommunicationException> CommunicationException { get; set; }
    }
}
