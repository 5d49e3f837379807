namespace Velteza.Scanner.Processing.Domain
{
    using System;

    using Velteza.Network.Profinet.Utilities;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// The common part of every processing request; the answer is awaited 3000 ms unless set.
    /// </summary>
    public abstract class CommunicationRequestParameters : ICommunicationRequestParameters
    {
        public IScannerPnInterfaceBase ProfinetInterface { get; set; }

        /// <summary>
        /// Requests run at PriorityTwo unless the caller sets another priority.
        /// </summary>
        public PacketPriority Priority { get; set; } = PacketPriority.PriorityTwo;

        public int Timeout { get; set; } = 3000;

        /// <summary>
        /// The four callbacks are plain settable delegates. Each stays null unless the caller sets
        /// it.
        /// </summary>
        public Action<ICommunicationResponse> CommunicationFinished { get; set; }

        public Action<ICommunicationRequestParameters> CommunicationFailure { get; set; }

        public Action<ICommunicationRequestParameters> CommunicationTimedOut { get; set; }

        public Action<ICommunicationException> CommunicationException { get; set; }
    }
}
