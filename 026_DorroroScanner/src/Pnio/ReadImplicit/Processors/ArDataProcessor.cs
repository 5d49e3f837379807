/*
 * Turns an AR data implicit-read response into the AR connection list of the device that sent the
 * matching cyclic request. IsValid admits the packet, and ProcessCyclicRecord then updates, adds
 * and prunes that device's connections by UUID. A response without an implicit-read payload clears
 * the list.
 */
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;
using PcapDotNet.Packets.Rpc;
using Dorroro.Scanner.DataStructures;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    internal class ArDataProcessor : CyclicRecordProcessor
    {
        private ScannerDataManager dataManager;

        public ArDataProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // Both checks must pass, so a packet of the right type with no pending cyclic request
            // is ignored.
            return packet.Validate(ResponseTypes.ARData) && dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            IScannerDevice device = cyclicRequest.Parameters.Device;
            // Reset first so the flag stays false when the payload is missing; it turns true only
            // for a zero error code.
            device.ArData.IsChecked = false;
            PnioImplicitReadResponse readResponse = packet.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead;

            if (readResponse != null)
            {
                device.ArData.IsChecked = readResponse.Status.ErrorCode == 0;

                // A zero record length leaves the connections untouched, and only the checked flag
                // reflects this response.
                if (readResponse.ReadResHeader.RecordDataLength != 0)
                {
                    ArDataRecord arDataRecord = readResponse.ArDataRecord;
                    if ((arDataRecord != null) && (arDataRecord.ArData != null))
                    {
                        // A snapshot of the connections before this response, used to find
                        // existing entries and afterwards to drop those the device no longer
                        // reports.
                        List<IScannerArConnection> scannerArConnections = device.ArData.ScannerArConnections.ToList();

                        foreach (ArDataStructure arDataBlock in arDataRecord.ArData.ArDataBlocks)
                        {
                            // UUIDs are compared case-insensitively; an unknown UUID gets a fresh
                            // connection from the domain factory.
                            IScannerArConnection currentConnection = scannerArConnections.FirstOrDefault(p => p.Uuid.Equals(arDataBlock.ArUuid.Uuid, StringComparison.InvariantCultureIgnoreCase))
                                                                     ?? dataManager.DomainFactory.CreateArConnection();

                            currentConnection.Uuid = arDataBlock.ArUuid.Uuid;
                            currentConnection.Type = arDataBlock.ArType;
                            currentConnection.InitiatorStationName = arDataBlock.InitiatorStationName;
                            currentConnection.IsValid = arDataBlock.IsValid;
                            // Only the first input or output IOCR decides the run state; with
                            // neither present the previous value is kept.
                            ArIoCr ioCr = arDataBlock.IoCrBlocks.FirstOrDefault(p => p.IoCrType == IoCrTypeEnum.InputCr || p.IoCrType == IoCrTypeEnum.OutputCr);
                            if (ioCr != null)
                            {
                                currentConnection.IsCpuInRunState = ioCr.DataStatus.ProviderState == ArProviderStateEnum.PrimaryArAndCrRunning;
                            }

                            device.ArData.AddConnection(currentConnection);
                        }

                        // Only connections from the snapshot are checked, so ones created in the
                        // loop above are never removed here.
                        foreach (IScannerArConnection currentConnection in scannerArConnections)
                        {
                            if (!arDataRecord.ArData.ArDataBlocks.Any(p => p.ArUuid.Uuid.Equals(currentConnection.Uuid, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                device.ArData.RemoveConnection(currentConnection);
                            }
                        }
                    }
                }
            }
            else
            {
                device.ArData.ClearConnections();
            }
        }
    }
}
