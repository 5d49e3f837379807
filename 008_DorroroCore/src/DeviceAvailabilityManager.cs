/*
 * Checks whether a PROFINET device answers DCP identify requests, polling until a deadline. Both
 * public methods repeat identify requests through the processing manager and busy-wait in 10 ms
 * steps for the result delivered by one of three response handlers. The handlers forward to the
 * callback stored in dcpCallback, so each new request also redirects any late response of an
 * earlier one to the newest callback.
 */
using System;
using System.Threading;

using Dorroro.Common.Interfaces;

using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core
{
    public class DeviceAvailabilityManager : IDeviceAvailabilityManager
    {
        private readonly INetworkCoreManager networkCoreManager;
        private DcpIdentCallback dcpCallback;

        public DeviceAvailabilityManager(INetworkCoreManager networkCoreManager)
        {
            this.networkCoreManager = networkCoreManager;
        }

        /// <summary>
        /// Returns true as soon as one identify succeeds. A failure or timeout starts another
        /// request while time remains, and if no answer arrives before timeoutMs elapses, false is
        /// returned. With timeoutMs 1000, the request's own 3000 ms timeout cannot report in time,
        /// so a silent device yields false from the inner wait.
        /// </summary>
        public bool IsDeviceAvailable(string mac, int timeoutMs)
        {
            bool isAvailable;
            bool valueAvailable;
            DateTime t = DateTime.UtcNow;

            do
            {
                isAvailable = false;
                valueAvailable = false;

                // call the DCP client
                DcpIdentify(mac, (device, deviceIsAvailable) =>
                {
                    isAvailable = deviceIsAvailable;
                    valueAvailable = true;
                });

                // wait until a result is returned.
                while (!valueAvailable)
                {
                    Thread.Sleep(10);

                    if ((DateTime.UtcNow - t).TotalMilliseconds > timeoutMs)
                    {
                        return false;
                    }
                }

                if (isAvailable)
                {
                    // device is available
                    break;
                }
            }
            while ((DateTime.UtcNow - t).TotalMilliseconds < timeoutMs);

            return isAvailable;
        }

        /// <summary>
        /// Mirrors IsDeviceAvailable: returns true once an identify fails or times out, and also
        /// when no answer arrives before the deadline. Returns false only if the device was still
        /// answering when timeoutMs ran out.
        /// </summary>
        public bool WaitForUnavailability(string mac, int timeoutMs)
        {
            bool valueAvailable;
            DateTime t = DateTime.UtcNow;
            bool isAvailable = true;

            do
            {
                valueAvailable = false;

                // call the DCP client
                DcpIdentify(mac, (device, deviceIsAvailable) =>
                {
                    isAvailable = deviceIsAvailable;
                    valueAvailable = true;
                });

                // wait until a result is returned.
                while (!valueAvailable)
                {
                    Thread.Sleep(10);

                    if ((DateTime.UtcNow - t).TotalMilliseconds > timeoutMs)
                    {
                        return true;
                    }
                }

                if (!isAvailable)
                {
                    // device is no longer available
                    break;
                }
            }
            while ((DateTime.UtcNow - t).TotalMilliseconds < timeoutMs);

            return !isAvailable;
        }

        private void DcpIdentify(string destinationMacAddress, DcpIdentCallback callback)
        {
            // Kept in a field because the response handlers below receive no per-request state.
            this.dcpCallback = callback;

            IScannerDevice device = networkCoreManager.ProcessingManager.DomainFactory.CreateDevice();
            // The target is addressed by setting the MAC string as the chassis id of a freshly
            // created device object.
            device.ChassisId = destinationMacAddress;

            IdentifyRequestParameters parameters = new IdentifyRequestParameters()
            {
                ProfinetInterface = device,
                Priority = PacketPriority.RealTimeRedundant,
                Timeout = 3000,
                CommunicationFinished = DcpCallbackFinished,
                CommunicationTimedOut = DcpCallbackProblem,
                CommunicationFailure = DcpCallbackProblem,
                CommunicationException = DcpCallbackException
            };
            networkCoreManager.ProcessingManager.ProcessRequest(parameters);
        }

        private void DcpCallbackFinished(ICommunicationResponse communicationResponse)
        {
            // Success maps to true, while timeouts, failures and exceptions map to false; each
            // handler passes back the chassis id from its request.
            dcpCallback?.Invoke(communicationResponse.Parameters.ProfinetInterface.ChassisId, true);
        }

        private void DcpCallbackProblem(ICommunicationRequestParameters communicationParameters)
        {
            dcpCallback?.Invoke(communicationParameters.ProfinetInterface.ChassisId, false);
        }

        private void DcpCallbackException(ICommunicationException communicationException)
        {
            dcpCallback?.Invoke(communicationException.Parameters.ProfinetInterface.ChassisId, false);
        }
    }
}
