/*
 * Reads a port configuration record for one module and merges it into that module's port
 * configurations. When the response has data, FrameCallback updates or adds each port. It then
 * sets whether any port has a non-zero mode, marks the configuration readable and refreshes vendor
 * names from the vendor table. When the response has no data, it marks the configuration
 * unreadable and maps the error code to a failure. The finished event follows in every case and
 * carries the module, so listeners know which one was read.
 */
namespace Dorroro.Core.CommunicationManager
{
    using System;
    using System.Linq;

    using PcapDotNet.Packets.PnioCm;

    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Common.Interfaces;
    using Dorroro.Domain;

    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Processing.Domain;

    internal class IoLinkMasterPortConfigurationReader : DeviceRecordReader
    {
        /// <summary>
        /// This is the module whose port configurations are filled, and it is also carried in both
        /// event arguments.
        /// </summary>
        private readonly IModule module;

        private readonly IVendorTableManager vendorManager;

        public IoLinkMasterPortConfigurationReader(
            IVendorTableManager vendorManager, 
            IDevice device, 
            IModule module, 
            int api, 
            int slot, 
            int subslot, 
            int index, 
            CommunicationTicket ticket)
        {
            this.Device = device;
            this.module = module;

            this.Api = api;
            this.Slot = slot;
            this.Subslot = subslot;
            this.Index = index;
            this.Ticket = ticket;
            this.Callback = this.FrameCallback;

            this.vendorManager = vendorManager;
        }

        private void FrameCallback(ScannerResponse scannerResponse)
        {
            this.ReadFinished = true;
            var rpc = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc;

            var profinetDevice = this.Device as IDevice;

            if (profinetDevice != null)
            {
                // A null rpc skips all processing, but the read is still reported as successful
                // and finished below.
                if (rpc?.PnioCmImplicitRead.ReadResHeader != null)
                {
                    if (rpc.PnioCmImplicitRead.ReadResHeader.RecordDataLength != 0)
                    {
                        var record = rpc.PnioCmImplicitRead.IoLinkMasterPortConfigurationRecord;
                        if (record != null)
                        {
                            this.ProcessRecord(record);

                            // Configuration counts as available when at least one port has a
                            // non-zero mode. A record with every port at mode 0 leaves it false
                            // while still marking it readable.
                            this.module.IsPortConfigurationAvailable = record.Ports.Any(p => p.PortMode != 0);

                            this.module.IsPortConfigurationReadable = true;

                            this.UpdateVendorNameInPortConfiguration(profinetDevice);
                        }
                    }
                    else
                    {
                        this.module.IsPortConfigurationReadable = false;
                        // Error code 0xB0 maps to ErrNotSupported and 0 maps to ReadRecordEmpty;
                        // any other code raises no failure event here.
                        if (rpc.PnioCmImplicitRead.Status.ErrorCode1 == 0xB0)
                        {
                            this.NotifyCommunicationFailure(FailureType.ErrNotSupported);
                        }
                        else if (rpc.PnioCmImplicitRead.Status.ErrorCode1 == 0)
                        {
                            this.NotifyCommunicationFailure(FailureType.ReadRecordEmpty);
                        }
                    }
                }
            }

            // These flags are set even after a failure notification above, so a listener can
            // receive both a failure and a finished event for one read.
            this.ReadSuccessfuly = true;
            this.IsFinished = true;
            this.NotifyCommunicationFinished(scannerResponse);
        }

        private void ProcessRecord(PortConfigurationRecord record)
        {
            // Ports are walked in ascending port number, so new entries are appended in that
            // order. Existing entries are matched by number and updated, and entries the record
            // omits are kept.
            foreach (var port in from p in record.Ports orderby p.PortNumber select p)
            {
                var currentPort = this.module.PortConfigurations.FirstOrDefault(p => p.PortNumber == port.PortNumber);
                if (currentPort == null)
                {
                    currentPort = new Dorroro.Domain.PortConfiguration
                                      {
                                          PortNumber = port.PortNumber, 
                                          DeviceId = port.DeviceId, 
                                          VendorId = port.VendorId
                                      };
                    this.module.PortConfigurations.Add(currentPort);
                }
                else
                {
                    currentPort.DeviceId = port.DeviceId;
                    currentPort.VendorId = port.VendorId;
                }
            }
        }

        private void UpdateVendorNameInPortConfiguration(IDevice device)
        {
            foreach (var module in device.Modules)
            {
                foreach (var port in module.PortConfigurations)
                {
                    // Every module of the device is updated, not just the one read, and the vendor
                    // id is cast to int for the lookup.
                    port.VendorName = this.vendorManager.GetIoLinkVendorInfo((int)port.VendorId).CompanyName;
                }
            }
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            var args = new CommunicationFailureEventArgs
                           {
                               TypeOfFailure = type, 
                               Device = this.Device, 
                               Module = this.module, 
                               OperationType = Operation.ReadPortConfiguration, 
                               Ticket = this.Ticket
                           };
            this.OnCommunicationFailure(args);
        }

        internal override void NotifyCommunicationFinished(ScannerResponse response)
        {
            var args = new CommunicationFinishedEventArgs
                           {
                               Response = response, 
                               Device = this.Device, 
                               Module = this.module, 
                               OperationType = Operation.ReadPortConfiguration, 
                               Ticket = this.Ticket
                           };
            this.OnCommunicationFinished(args);
        }
    }
}
