using System;
using System.Linq;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Reads the AR data record of a device and brings its list of AR connections in line with the
    /// AR blocks in the response: matching connections are updated, new ones are added, and ones
    /// missing from the response are removed.
    /// </summary>
    internal class DeviceArDataReader : DeviceRecordReader
    {
        #region Constructors
        /// <summary>
        /// Constructs a new <pre>DeviceArDataReader</pre> instance
        /// </summary>
        /// <param name="device">The scanner device instance asking for record data</param>
        /// <param name="api"> The API of the record data reading</param>
        /// <param name="slot"> The slot of the record data reading</param>
        /// <param name="subslot"> The subslot of the record data reading</param>
        /// <param name="index"> The index of the record data reading</param>
        /// <param name="ticket">A communication ticket used to track and fire all events related to these device data reading</param>
        public DeviceArDataReader(IPnInterfaceBase device, int api, int slot, int subslot, int index, CommunicationTicket ticket)
        {
            Api = api;
            Slot = slot;
            Subslot = subslot;
            Index = index;
            Device = device;
            Ticket = ticket;
            Callback = FrameCallback;

            // The device stays unchecked until a response with an implicit-read record arrives.
            // The callback then sets the flag from that response's error code.
            var iDevice = Device as IDevice;
            if (iDevice != null)
            {
                iDevice.IsChecked = false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The callback method from the wincap when a frame was received and pass the filter validation.
        /// </summary>
        /// <param name="scannerResponse">The response packet</param>
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            // This is set before any parsing, so it is already true if a later step throws.
            ReadFinished = true;
            // If we received an ArData - we need to update the device's ARData
            var arDataRecord = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead;
            if (arDataRecord != null)
            {
                var iDevice = Device as IDevice;
                if (iDevice != null)
                {
                    // The flag is true only for error code zero. A response carrying an error code
                    // leaves the device explicitly unchecked.
                    iDevice.IsChecked = arDataRecord.Status.ErrorCode == 0;
                }

                // A zero record length means the device reports no AR data, and the else branch
                // clears every known connection.
                if (arDataRecord.ReadResHeader.RecordDataLength != 0)
                {
                    var arData = arDataRecord.ArDataRecord;
                    if (arData?.ArData != null)
                    {
                        var iArData       = ((IDevice)Device).ArData;
                        // This snapshot is taken before the loop. Connections added below are not
                        // in it, so the removal pass only considers connections that existed
                        // before this response.
                        var iArDataBlocks =  iArData.ArConnections.ToList();
                        foreach (var arDataBlock in arData.ArData.ArDataBlocks)
                        {
                            // Matching uses the UUID and ignores case. A block with an unknown
                            // UUID gets a fresh ArConnection, which AddConnection receives after
                            // its fields are filled.
                            var iConnection = iArDataBlocks.FirstOrDefault(p => p.Uuid.Equals(arDataBlock.ArUuid.Uuid, StringComparison.InvariantCultureIgnoreCase)) ?? new ArConnection();
                            iConnection.Uuid                 = arDataBlock.ArUuid.Uuid;
                            iConnection.Type                 = (ArTypes)arDataBlock.ArType;
                            iConnection.InitiatorStationName = arDataBlock.InitiatorStationName;
                            iConnection.IsValid              = arDataBlock.IsValid;

                            // Run state comes from the first input or output CR only. If there is
                            // none, IsCpuInRunState keeps its previous value, or its default on a
                            // new connection.
                            var ioCr = arDataBlock.IoCrBlocks.FirstOrDefault(p => p.IoCrType == PcapDotNet.Packets.PnioCm.IoCrTypeEnum.IoCrTypeInputCr || p.IoCrType == PcapDotNet.Packets.PnioCm.IoCrTypeEnum.IoCrTypeOutputCr);
                            if (ioCr != null)
                            {
                                iConnection.IsCpuInRunState = ioCr.DataStatus.ProviderState == PcapDotNet.Packets.PnioCm.ArProviderStateEnum.ProviderStateRun;
                            }

                            iArData.AddConnection(iConnection);
                        }

                        // If some ArDataBlock is missing - remove this connection
                        foreach (var currentConnection in iArDataBlocks)
                        {
                            // A connection is removed only when no block in this response carries
                            // its UUID, using the same case-insensitive comparison as the matching
                            // above.
                            if (!arData.ArData.ArDataBlocks.Any(p => p.ArUuid.Uuid.Equals(currentConnection.Uuid, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                iArData.RemoveConnection(currentConnection);
                            }
                        }
                    }
                }
                else
                {
                    // The clear goes through Device.ArConnections directly rather than through the
                    // ArData object.
                    Device.ArConnections.Clear();
                }
            }
            // Success is set whether or not the response held an implicit-read record. The error
            // code affects only IsChecked.
            ReadSuccessfuly = true;
            IsFinished      = true;

            NotifyCommunicationFinished(scannerResponse);
        }

        /// <summary>
        /// Notify all subscribers that communication of the device's AR data failed
        /// </summary>
        /// <param name="type">Failure type</param>
        internal override void NotifyCommunicationFailure(FailureType type)
        {
            CommunicationFailureEventArgs failureEventArgs = new CommunicationFailureEventArgs
                                                             {
                                                                 Device        = Device,
                                                                 TypeOfFailure = type,
                                                                 OperationType = Operation.ArDataRead,
                                                                 Ticket        = Ticket
                                                             };
            OnCommunicationFailure(failureEventArgs);
        }

        /// <summary>
        /// Notify all subscribers that communication finished
        /// </summary>
        /// <param name="scannerResponse">Response packet</param>
        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            CommunicationFinishedEventArgs finishedEventArgs = new CommunicationFinishedEventArgs
                                                               {
                                                                   Device        = Device,
                                                                   OperationType = Operation.ArDataRead,
                                                                   Response      = scannerResponse,
                                                                   Ticket        = Ticket
                                                               };
            OnCommunicationFinished(finishedEventArgs);
        }
        #endregion
    }
}
