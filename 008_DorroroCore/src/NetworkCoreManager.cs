/*
 * Builds and owns the Profinet communication and scan-processing stack, then exposes its parts to
 * callers. The constructor runs Initialize, which creates a topology domain factory, a processing
 * handler factory built from the vendor and diagnostic managers, default LLDP settings, and a
 * ProfinetSetup that logs through NetworkCoreLogger. ProcessingSetup is built last from that
 * ProfinetSetup and the factories. Every manager property reads through ProcessingSetup, so the
 * properties only work after Initialize has run. Requests go either to the processing manager or
 * straight to the Profinet manager, and exceptions reported by the Profinet utilities are raised
 * as UnexpectedException.
 */
using System;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain.Factories;
using Velteza.Network.Profinet.Builders;
using Velteza.Network.Profinet.Domain.Parameters;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Configuration;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Builders;
using Velteza.Scanner.Processing.DataProcessors.Factories;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Factories;
using Velteza.Scanner.Processing.Managers;
using Velteza.Network.Communication.Domain.NetworkCommunication;
using Velteza.Network.Communication.Managers;
using Velteza.Network.Communication.Domain.NetworkCapture;
using Velteza.Network.Profinet.Managers;

namespace Dorroro.Core
{
    public class NetworkCoreManager : INetworkCoreManager, IScannerNetworkCoreManager
    {
        public NetworkCoreManager(IVendorTableManager ioLinkVendorManager,
                                    IDeviceDiagnosticDataManager diagnosticDataManager)
        {
            // Initialize runs in the constructor so that ProcessingSetup is set before any
            // property getter dereferences it. Calling Initialize again replaces the whole stack,
            // including the LLDP settings.
            Initialize(ioLinkVendorManager, diagnosticDataManager);
        }


        /// <summary>
        /// Raised with this manager as sender when the Profinet utilities report an exception. If
        /// nothing is subscribed, the exception goes no further.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> UnexpectedException;

        public IScannerLldpSettings ScannerLldpSettings { get; set; }

        public ProfinetSetup ProfinetSetup { get; private set; }
        public ProcessingSetup ProcessingSetup { get; private set; }

        #region Properties

        public INetworkPacketDeviceManager NetworkPacketDeviceManager
        {
            get { return ProcessingSetup.ProfinetSetup.NetworkPacketDeviceManager; }
        }

        public INetworkCommunicationUtilities NetworkCommunicationUtilities
        {
            get { return ProcessingSetup.ProfinetSetup.NetworkCommunicationUtilities; }
        }

        public INetworkPcapCommunicationManager NetworkCommunicationManager
        {
            get { return ProcessingSetup.ProfinetSetup.NetworkCommunicationManager; }
        }

        public INetworkCaptureManager NetworkCaptureManager
        {
            get { return ProcessingSetup.ProfinetSetup.NetworkCaptureManager; }
        }

        public INetworkCaptureUtilities NetworkCaptureUtilities
        {
            get { return ProcessingSetup.ProfinetSetup.NetworkCaptureUtilities; }
        }

        public IProfinetManager ProfinetManager
        {
            get
            {
                return ProcessingSetup.ProfinetSetup.ProfinetManager;

            }
        }

        public IProcessingManager ProcessingManager
        {
            get
            {
                return ProcessingSetup.ProcessingManager;

            }

        }

        public IScannerDomainFactory DomainFactory
        {
            get
            {
                return ProcessingManager.DomainFactory;
            }
        }
        #endregion Properties

        public void Initialize(IIoLinkVendorManager ioLinkVendorManager, IDiagnosticDataManager diagnosticDataManager)
        {
            var domainFactory = new ScannerTopologyFactory();
            // The PNIO processor factory binds the vendor and diagnostic managers and creates
            // processors against the same domain factory that is later handed to ProcessingSetup.
            // The processors and the processing stack therefore share one topology factory
            // instance.
            var handlersFactory = new ProcessingHandlersFactory(new PnioProcessorFactory(ioLinkVendorManager,
                diagnosticDataManager).Create(domainFactory));

            ScannerLldpSettings = new ScannerLldpSettings();
            //initialize network channel
            ProfinetSetup = new(new NetworkCoreLogger());
            // Routes exceptions from the Profinet utilities to UnexpectedException through
            // HandleCommunicationException.
            ProfinetSetup.ProfinetUtilities.HandleException = HandleCommunicationException;

            ProcessingSetup = new ProcessingSetup(ProfinetSetup, domainFactory, handlersFactory);
        }

        public void SendProcessingRequest(ICommunicationRequestParameters parameters)
        {
            // Processing requests pass through the processing layer, whereas SendProfinetrequest
            // skips it and goes straight to the Profinet manager.
            ProcessingManager.ProcessRequest(parameters);
        }

        public void SendProfinetrequest(IRequestParameters parameters)
        {
            ProfinetManager.ProcessRequest(parameters);
        }
        
        /// <summary>
        /// Event handler for Unexpected Exceptions
        /// </summary>
        /// <param name="exception">Exception</param>
        private void HandleCommunicationException(Exception exception)
        {
            UnexpectedException?.Invoke(this, new(exception));
        }
    }
}
