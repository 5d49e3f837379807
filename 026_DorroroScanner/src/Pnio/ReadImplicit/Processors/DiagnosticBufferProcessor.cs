/*
 * Turns an implicit-read diagnosis response into diagnostic entries and replaces a device's
 * diagnostic list with them. IsValid admits only diagnosis-buffer responses that match a cyclic
 * request known to the read-implicit processor. ProcessCyclicRecord walks each diagnosis block in
 * channel order, and GetListOfEntries picks one builder per block by which list is present.
 * AsignEntriesToTheDevice then swaps the results in. The device comes from the cyclic request, and
 * the domain factory on the shared data manager creates every entry.
 */
namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PcapDotNet.Packets;
    using PcapDotNet.Packets.PnioCm;

    using Dorroro.Scanner.DataStructures;
    using Dorroro.Scanner.Infrastructure;
    using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
    using Dorroro.Scanner.Utilities.Extensions;

    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    internal class DiagnosticBufferProcessor : CyclicRecordProcessor
    {
        private readonly ScannerDataManager dataManager;

        public DiagnosticBufferProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // Both checks must pass: the packet must have the diagnosis-buffer response type, and
            // ContainsCyclicRequest must match it to a cyclic request held by the read-implicit
            // processor.
            return packet.Validate(ResponseTypes.PNIO_CM_DIAG_BUF) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            var device = cyclicRequest.Parameters.Device;
            var response = packet.PnioCmImplicitRead();
            var entries = new List<IScannerDiagnosticEntry>();

            // With no device, parsed response or header, nothing happens and the device's current
            // entries stay as they are.
            if (device != null && response != null && response.ReadResHeader != null)
            {
                // A zero record length skips parsing but still reaches the assignment below with
                // an empty list, so an empty diagnosis answer clears the device's entries.
                if (response.ReadResHeader.RecordDataLength != 0)
                {
                    var diagnosticBuffer = response.DeviceDiagnosticRecord;
                    if (diagnosticBuffer != null)
                    {
                        // Blocks are sorted by channel number first. Because OrderBy is stable,
                        // blocks with equal channel numbers keep their packet order, and each
                        // block's entries are appended together.
                        foreach (var diagnosisData in diagnosticBuffer.DiagnosisData.OrderBy(p => p.ChannelNumber).ToList())
                        {
                            foreach (var entry in this.GetListOfEntries(diagnosisData))
                            {
                                entries.Add(entry);
                            }
                        }
                    }
                }

                this.AsignEntriesToTheDevice(response, entries, device);
            }
        }

        private IList<IScannerDiagnosticEntry> GetListOfEntries(DiagnosisDataStructure data)
        {
            var ret = new List<IScannerDiagnosticEntry>();

            // Only the first non-null list is used, in the order channel, extended, qualified. A
            // block with none of them is treated as manufacturer-specific and yields exactly one
            // entry.
            if (data.ChannelDiagnosisList != null)
            {
                var entries = this.ProcessChannelDiagnosis(data);
                ret.AddRange(entries);
            }
            else if (data.ExtChannelDiagnosisList != null)
            {
                var entries = this.ProcessExtChannelDiagnosis(data, DiagnosticEntryType.ExtChannelDiagnosis);
                ret.AddRange(entries);
            }
            else if (data.QualifiedChannelDiagnosisList != null)
            {
                var entries = this.ProcessExtChannelDiagnosis(data, DiagnosticEntryType.QualifiedChannelDiagnosis);
                ret.AddRange(entries);
            }
            else
            {
                var entry = this.ProcessManufacturerSpecificDiagnosis(data);
                ret.Add(entry);
            }

            return ret;
        }

        private IList<IScannerDiagnosticEntry> ProcessChannelDiagnosis(DiagnosisDataStructure data)
        {
            var entries = new List<IScannerDiagnosticEntry>();

            // Plain channel items carry no qualifier here, so each entry is marked Incoming, and
            // ExtErrorType and ExtAddValue are left unset.
            foreach (var channelDiagnosis in data.ChannelDiagnosisList.OrderBy(p => p.ChannelNumber).ToList())
            {
                var entry = this.dataManager.DomainFactory.CreateDiagnosticEntry();
                entry.EntryType = DiagnosticEntryType.ChannelDiagnosis;
                entry.Api = data.Api;
                entry.SlotNumber = data.SlotNumber;
                entry.SubslotNumber = data.SubslotNumber;
                // TimeStamp is the local time when the packet is processed, not a time read from
                // the device.
                entry.TimeStamp = DateTime.Now;
                entry.ChannelNumber = channelDiagnosis.ChannelNumber;
                entry.ErrorType = channelDiagnosis.ChannelErrorType;
                entry.Specifier = channelDiagnosis.ChannelProperties.Specifier;
                entry.Maintenance = channelDiagnosis.ChannelProperties.Maintenance;
                entry.Qualifier = Qualifier.Incoming;
                entries.Add(entry);
            }

            return entries;
        }

        /// <summary>
        /// Used for both extended and qualified diagnosis; the entry type comes from the caller,
        /// while the items are read from the extended list, or from the qualified list when the
        /// extended list is absent.
        /// </summary>
        private IList<IScannerDiagnosticEntry> ProcessExtChannelDiagnosis(
            DiagnosisDataStructure data,
            DiagnosticEntryType entryType)
        {
            var entries = new List<IScannerDiagnosticEntry>();

            // For a qualified block the caller only gets here after ExtChannelDiagnosisList was
            // found null, so the fallback picks the qualified list. For an extended block the
            // qualifier is still read from QualifiedChannelQualifier.
            foreach (var extChannelDiagnosis in (data.ExtChannelDiagnosisList ?? data.QualifiedChannelDiagnosisList).OrderBy(p => p.ChannelNumber).ToList())
            {
                var entry = this.dataManager.DomainFactory.CreateDiagnosticEntry();
                entry.EntryType = entryType;
                entry.Api = data.Api;
                entry.SlotNumber = data.SlotNumber;
                entry.SubslotNumber = data.SubslotNumber;
                entry.TimeStamp = DateTime.Now;
                entry.ChannelNumber = extChannelDiagnosis.ChannelNumber;
                entry.ErrorType = extChannelDiagnosis.ChannelErrorType;
                entry.Specifier = extChannelDiagnosis.ChannelProperties.Specifier;
                entry.Maintenance = extChannelDiagnosis.ChannelProperties.Maintenance;
                entry.ExtErrorType = extChannelDiagnosis.ExtChannelErrorType;
                entry.ExtAddValue = extChannelDiagnosis.ExtChannelAddValue;
                entry.Qualifier = extChannelDiagnosis.QualifiedChannelQualifier;

                entries.Add(entry);
            }

            return entries;
        }

        private IScannerDiagnosticEntry ProcessManufacturerSpecificDiagnosis(DiagnosisDataStructure data)
        {
            var entry = this.dataManager.DomainFactory.CreateDiagnosticEntry();
            entry.EntryType = DiagnosticEntryType.ManufacturerSpecificDiagnosis;
            entry.Api = data.Api;
            entry.SlotNumber = data.SlotNumber;
            entry.SubslotNumber = data.SubslotNumber;
            entry.TimeStamp = DateTime.Now;
            entry.ChannelNumber = data.ChannelNumber;
            // ErrorType carries the block's UserStructureIdentifier for manufacturer-specific
            // entries.
            entry.ErrorType = data.UserStructureIdentifier;
            entry.Specifier = data.ChannelProperties.Specifier;
            entry.Maintenance = data.ChannelProperties.Maintenance;
            entry.Qualifier = Qualifier.Incoming;
            // UserData is copied into a new array of the same length, so later changes to the
            // entry's buffer do not touch the parsed packet's bytes.
            entry.UserData = new byte[data.UserData.Length];
            data.UserData.CopyTo(entry.UserData, 0);

            return entry;
        }

        private void AsignEntriesToTheDevice(
            PnioImplicitReadResponse response, 
            IList<IScannerDiagnosticEntry> newEntries, 
            IScannerDevice device)
        {
            // Only responses whose header index is DeviceDiagnostics update the device; for any
            // other index the built entries are dropped.
            if (response.ReadResHeader.Index == (ushort)ImplicitRecord.DeviceDiagnostics)
            {
                // Removal walks a ToList copy so RemoveDiagnosticEntry cannot change the sequence
                // being iterated. All old entries go before the new ones are added, so the list is
                // replaced rather than merged.
                var deviceEntries = device.ScannerDiagnosticEntries.ToList();
                foreach (var entry in deviceEntries)
                {
                    device.RemoveDiagnosticEntry(entry);
                }

                foreach (var entry in newEntries)
                {
                    device.AddDiagnosticEntry(entry);
                }
            }
        }
    }
}
