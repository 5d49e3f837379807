/*
 * Switches the identification signal of PROFINET devices in the online topology on and off by
 * sending signal requests through the network core's processing manager. IP indication marks every
 * device that shares the selected device's IP address or station name and clears the mark on all
 * the others. Single-device indication toggles one device and remembers it in
 * previousIndicatedDevice, so choosing a different device first turns off the one chosen before.
 * Signal requests go only to online devices in the IP paths, while the IsIpIndicated flags are set
 * on every device in the collection.
 */
using Dorroro.Common.Interfaces;
using Dorroro.Domain;

using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Parameters.Dcp;

namespace Dorroro.Core.CommunicationManager
{
    public class DeviceIndicationManager : IDeviceIndicationManager
    {
        private readonly ITopologyManager topologyManager;

        private readonly INetworkCoreManager networkCoreManager;

        /// <summary>
        /// Holds the last device passed to StartIndicateDevice. Nothing in this class clears it, so
        /// after a stop it still refers to that device.
        /// </summary>
        private IDevice previousIndicatedDevice;

        public DeviceIndicationManager(ITopologyManager topologyManager, INetworkCoreManager networkCoreManager)
        {
            this.topologyManager = topologyManager;
            this.networkCoreManager = networkCoreManager;
        }

        public void StartIpIndicateDevices(IDevice selectedDevice)
        {
            if (selectedDevice != null)
            {
                selectedDevice.IsIpIndicated = true;
                // indicate all devices with the same IpAdress: should not occur in a topology
                // or the same station name: if named with the same station name, there is no need to rename them
                foreach (var device in topologyManager.OnlineTopology.DeviceCollection)
                {
                    // The selected device matches itself here when it is in the online collection,
                    // so it receives a signal too, not just its flag.
                    if (device.IPAddress == selectedDevice.IPAddress || device.NameOfStation.Equals(selectedDevice.NameOfStation))
                    {
                        // Offline devices only get the flag changed, because no signal request is
                        // sent to them.
                        if (device.IsOnline)
                        {
                            ChangeIndication(device, true);
                        }
                        device.IsIpIndicated = true;
                    }
                    else
                    {
                        if (device.IsOnline)
                        {
                            ChangeIndication(device, false);
                        }
                        device.IsIpIndicated = false;
                    }
                }
            }
        }

        /// <summary>
        /// The argument is ignored, and every device in the online topology is cleared.
        /// </summary>
        public void StopIpIndicateDevices(IDevice selectedDevice)
        {
            StopIpIndicateDevices();
        }

        public void StopIpIndicateDevices()
        {
            foreach (var device in topologyManager.OnlineTopology.DeviceCollection)
            {
                if (device.IsOnline)
                {
                    ChangeIndication(device, false);
                }
                device.IsIpIndicated = false;
            }
        }

        public void StartIndicateDevice(IDevice selectedDevice)
        {
            if (selectedDevice != null)
            {
                // Calling this twice on the same device toggles its signal off and then on again.
                if (selectedDevice.IsIndicated)
                {
                    ChangeIndication(selectedDevice, false);
                    selectedDevice.IsIndicated = false;
                }
                else
                {
                    ChangeIndication(selectedDevice, true);
                    selectedDevice.IsIndicated = true;
                }

                // Reset indication of previously indicated device.
                if (previousIndicatedDevice != selectedDevice)
                {
                    StopIndicatePreviousDevice();
                }
                previousIndicatedDevice = selectedDevice;
            }
        }

        public void StopIndicatePreviousDevice()
        {
            if (previousIndicatedDevice != null)
            {
                // Sends an off request even if the device's signal is already off.
                ChangeIndication(previousIndicatedDevice, false);
                previousIndicatedDevice.IsIndicated = false;
            }
        }

        /// <inheritdoc />
        public void StopIndicateDevices()
        {
            if (topologyManager.OnlineTopology != null)
            {
                foreach (var device in topologyManager.OnlineTopology.DeviceCollection)
                {
                    // Only devices flagged as indicated get an off request;
                    // previousIndicatedDevice stays set.
                    if (device.IsIndicated)
                    {
                        ChangeIndication(device, false);
                        device.IsIndicated = false;
                    }
                }
            }
        }

        private void ChangeIndication(Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase device, bool isActive)
        {
            // Each call builds a new request with medium priority and a timeout of 2000. IsActive
            // chooses between turning the signal on and turning it off.
            SignalRequestParameters rp = new SignalRequestParameters
            {
                ProfinetInterface = device,
                Priority = PacketPriority.Medium,
                IsActive = isActive,
                Timeout = 2000
            };

            networkCoreManager.ProcessingManager.ProcessRequest(rp);
        }
    }
}
