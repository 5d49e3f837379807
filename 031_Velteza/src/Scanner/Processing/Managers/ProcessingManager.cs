namespace Velteza.Scanner.Processing.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Velteza.Network.Profinet.Managers;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Factories;

    /// <summary>
    /// Runs the queued requests one after the other on a worker thread, the most urgent priority
    /// first, and reports each through one of its callbacks: finished when an answer came (or
    /// nothing was to be sent), timed out when none came, failure when no handler knows the
    /// request, exception when it threw.
    /// </summary>
    public class ProcessingManager : IProcessingManager
    {
        private readonly ProfinetSetup profinetSetup;
        private readonly ProcessingHandlersFactory handlersFactory;
        private readonly List<ICommunicationRequestParameters> queue = new List<ICommunicationRequestParameters>();
        private bool isRunning;

        public ProcessingManager(ProfinetSetup profinetSetup, IScannerDomainFactory domainFactory, ProcessingHandlersFactory handlersFactory)
        {
            this.profinetSetup = profinetSetup;
            this.DomainFactory = domainFactory;
            this.handlersFactory = handlersFactory;
        }

        public IScannerDomainFactory DomainFactory { get; }

        public void ProcessRequest(ICommunicationRequestParameters parameters)
        {
            lock (this.queue)
            {
                this.queue.Add(parameters);
                if (this.isRunning)
                {
                    return;
                }

                this.isRunning = true;
            }

            new Thread(this.Run) { IsBackground = true, Name = "Velteza processing" }.Start();
        }

        private void Run()
        {
            while (true)
            {
                ICommunicationRequestParameters next;
                lock (this.queue)
                {
                    if (this.queue.Count == 0)
                    {
                        this.isRunning = false;
                        return;
                    }

                    next = this.queue.OrderBy(p => p.Priority).First();
                    this.queue.Remove(next);
                }

                this.Process(next);
            }
        }

        private void Process(ICommunicationRequestParameters parameters)
        {
            var handler = this.handlersFactory.GetHandler(parameters);
            if (handler == null)
            {
                this.profinetSetup.Logger.Warn("No processing handler for " + parameters.GetType().Name);
                parameters.CommunicationFailure?.Invoke(parameters);
                return;
            }

            try
            {
                var response = handler.Handle(parameters, this.profinetSetup);
                if (response.Requests.Count > 0 && response.Responses.Count == 0)
                {
                    parameters.CommunicationTimedOut?.Invoke(parameters);
                }
                else
                {
                    parameters.CommunicationFinished?.Invoke(new CommunicationResponse(parameters, response));
                }
            }
            catch (Exception ex)
            {
                this.profinetSetup.Logger.LogException(ex);
                parameters.CommunicationException?.Invoke(new CommunicationException(parameters, ex));
            }
        }
    }
}
