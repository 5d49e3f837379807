namespace Velteza.Scanner.Processing.DataProcessors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PcapDotNet.Packets.PnioCm;

    using Velteza.Network.Communication.PacketCommunication.Domain;
    using Velteza.Network.Communication.Utilities;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;
    using Velteza.Scanner.Processing.Domain;
    using Velteza.Scanner.Processing.Parameters.Pnio;

    /// <summary>
    /// Fills the records a device answered into its domain objects: I&amp;M0-3 into the module at
    /// the slot read, the diagnosis into the device's entries, the ARData into its AR data, the
    /// real identification into its modules, the base unit record and an IO-Link master's port
    /// configuration into the module read. An answer with an error status or without record data changes nothing.
    /// </summary>
    public class PnioRecordDataProcessor
    {
        private readonly IScannerDomainFactory domainFactory;
        private readonly IIoLinkVendorManager ioLinkVendorManager;
        private readonly IDiagnosticDataManager diagnosticDataManager;

        public PnioRecordDataProcessor(IScannerDomainFactory domainFactory, IIoLinkVendorManager ioLinkVendorManager, IDiagnosticDataManager diagnosticDataManager)
        {
            this.domainFactory = domainFactory;
            this.ioLinkVendorManager = ioLinkVendorManager;
            this.diagnosticDataManager = diagnosticDataManager;
        }

        public void Process(PnioRecordRequestParameters parameters, IPacketResponse response)
        {
            // Only the last response packet is read as an implicit read answer; earlier packets
            // are ignored.
            var answer = response.Responses.LastOrDefault()?.Packet.PnioCmImplicitRead();
            var device = parameters.ProfinetInterface as IScannerDevice;
            // Nothing changes unless the interface is a device and the answer has a read header,
            // status 0 and at least one byte of record data. The base unit case relies on that
            // last check for RecordData[0].
            if (device == null || answer?.ReadResHeader == null || answer.Status.Status != 0 || answer.RecordData.Length == 0)
            {
                return;
            }

            // The module at the requested slot may be missing.
            var module = device.ScannerModules.FirstOrDefault(m => m.SlotNumber == parameters.Slot);
            // Each request type appears in one case only. When its condition fails, no case
            // matches and the answer is dropped.
            switch (parameters)
            {
                case ReadIm0RequestParameters _ when module != null && answer.Im0Record != null:
                    var im0 = answer.Im0Record;
                    var imData = ImData(module);
                    // Control characters in device text are turned into blanks, so padding does
                    // not reach the display.
                    imData.OrderID = Printable(im0.OrderId);
                    imData.SerialNumber = Printable(im0.SerialNumber);
                    imData.HardwareRevision = im0.HardwareRevision;
                    imData.SoftwareRevision = im0.SwRevision;
                    imData.IMVersion = im0.ImVersion;
                    // Vendor and profile id become four-digit upper-case hex. For example, 42
                    // gives 002A.
                    imData.ManufacturerID = im0.VendorId.ToString("X4");
                    imData.RevisionCounter = im0.RevisionCounter.ToString();
                    imData.ProfileID = im0.ProfileId.ToString("X4");
                    imData.ProfileDetails = im0.ProfileSpecificType.ToString();
                    imData.IMSupported = im0.ImSupported;
                    // Only I&M0 sets IsImRecordAvailable. I&M1 to I&M3 fill their fields even when
                    // it was never set.
                    module.IsImRecordAvailable = true;
                    break;
                case ReadIm1RequestParameters _ when module != null && answer.Im1Record != null:
                    ImData(module).Function = Printable(answer.Im1Record.ImTagFunction);
                    ImData(module).Location = Printable(answer.Im1Record.ImTagLocation);
                    break;
                case ReadIm2RequestParameters _ when module != null && answer.Im2Record != null:
                    ImData(module).InstallationDate = Printable(answer.Im2Record.ImDate);
                    break;
                case ReadIm3RequestParameters _ when module != null && answer.Im3Record != null:
                    ImData(module).Descriptor = Printable(answer.Im3Record.ImDescriptor);
                    break;
                case ReadDiagnosticBufferRequestParameters _ when answer.DeviceDiagnosticRecord != null:
                    this.ProcessDiagnosis(device, answer.DeviceDiagnosticRecord);
                    break;
                case ReadArDataRequestParameters _ when answer.ArDataRecord?.ArData != null:
                    this.ProcessArData(device, answer.ArDataRecord.ArData);
                    break;
                case ReadRealIdentificationDataRequestParameters _ when answer.RealIdentificationDataRecord != null:
                    this.ProcessModules(device, answer.RealIdentificationDataRecord);
                    break;
                case ReadModuleBaseUnitRequestParameters _ when module != null:
                    // A first byte of 1 marks a white base unit. Any other value clears the flag.
                    module.HasWhiteBaseUnit = answer.RecordData[0] == 1;
                    break;
                case ReadIoLinkPortConfigurationRequestParameters _ when module != null && answer.IoLinkMasterPortConfigurationRecord != null:
                    this.ProcessPortConfiguration(module, answer.IoLinkMasterPortConfigurationRecord);
                    break;
            }
        }

        /// <summary>
        /// The I&amp;M data is created on first use, so I&amp;M0 to I&amp;M3 can arrive in any
        /// order.
        /// </summary>
        private IScannerImData ImData(IScannerModule module)
        {
            if (module.ImData == null)
            {
                module.ImData = this.domainFactory.CreateImData();
            }

            return module.ImData;
        }

        /// <summary>
        /// Control characters become blanks, as the device pads its texts.
        /// </summary>
        private static string Printable(string text) => new string((text ?? string.Empty).Select(c => c < ' ' ? ' ' : c).ToArray());

        /// <summary>
        /// The entries replace the device's; each channel, extended or qualified diagnosis is one
        /// entry, a manufacturer-specific structure one entry with its data. The diagnosis data
        /// manager gives them their texts once they are the device's.
        /// </summary>
        private void ProcessDiagnosis(IScannerDevice device, DeviceDiagnosticRecord record)
        {
            // The copy keeps the live collection from changing while it is enumerated. Removing
            // first means a record without diagnosis leaves the device with none.
            foreach (var old in device.ScannerDiagnosticEntries.ToList())
            {
                device.RemoveDiagnosticEntry(old);
            }

            var entries = new List<IScannerDiagnosticEntry>();
            // OrderBy is stable, so structures on the same channel keep the record's order.
            foreach (var data in record.DiagnosisData.OrderBy(p => p.ChannelNumber))
            {
                // Only one list is used, in the order channel, extended, qualified. A structure
                // with none of them becomes a manufacturer-specific entry.
                var channels = data.ChannelDiagnosisList ?? data.ExtChannelDiagnosisList ?? data.QualifiedChannelDiagnosisList;
                var type = data.ChannelDiagnosisList != null ? DiagnosticEntryType.Channel
                    : data.ExtChannelDiagnosisList != null ? DiagnosticEntryType.Extended : DiagnosticEntryType.Qualified;
                if (channels == null)
                {
                    // For these entries the user structure identifier goes into ErrorType.
                    var entry = this.Entry(data, DiagnosticEntryType.ManSpecific, data.ChannelNumber, data.ChannelProperties, data.UserStructureIdentifier);
                    entry.UserData = data.UserData?.ToArray();
                    entry.Qualifier = Qualifier.NotSupported;
                    entries.Add(entry);
                    continue;
                }

                foreach (var channel in channels.OrderBy(p => p.ChannelNumber))
                {
                    var entry = this.Entry(data, type, channel.ChannelNumber, channel.ChannelProperties, channel.ChannelErrorType);
                    entry.ExtErrorType = channel.ExtChannelErrorType;
                    entry.ExtAddValue = channel.ExtChannelAddValue;
                    entry.Qualifier = channel.QualifiedChannelQualifier;
                    entries.Add(entry);
                }
            }

            // Entries are attached only after the whole record is parsed. The manager then sees
            // exactly the entries the device holds.
            foreach (var entry in entries)
            {
                device.AddDiagnosticEntry(entry);
            }

            // Without a manager the texts are not filled here.
            this.diagnosticDataManager?.UpdateGsdmlDiagnosticData(device, entries);
        }

        private IScannerDiagnosticEntry Entry(DiagnosisDataStructure data, DiagnosticEntryType type, ushort channel, ChannelPropertiesStructure properties, ushort errorType)
        {
            var entry = this.domainFactory.CreateDiagnosticEntry();
            entry.EntryType = type;
            entry.Api = data.Api;
            entry.SlotNumber = data.SlotNumber;
            entry.SubslotNumber = data.SubslotNumber;
            entry.TimeStamp = DateTime.Now;
            entry.ChannelNumber = channel;
            entry.ErrorType = errorType;
            entry.Specifier = properties.Specifier;
            entry.Maintenance = properties.Maintenance;
            return entry;
        }

        /// <summary>
        /// Connections are matched by AR UUID (any case): known ones are updated, new ones added,
        /// ones the device no longer reports removed. The run state comes from the first input or
        /// output CR.
        /// </summary>
        private void ProcessArData(IScannerDevice device, ArData arData)
        {
            if (device.ArData == null)
            {
                device.ArData = this.domainFactory.CreateArData();
            }

            // Removal below checks this snapshot, so connections added in this pass are never
            // removed.
            var known = device.ArData.ScannerArConnections.ToList();
            foreach (var block in arData.ArDataBlocks)
            {
                // UUIDs compare ignoring case, so one AR reported in differing case updates a
                // single connection.
                var connection = known.FirstOrDefault(c => string.Equals(c.Uuid, block.ArUuid.Uuid, StringComparison.InvariantCultureIgnoreCase));
                bool isNew = connection == null;
                connection = connection ?? this.domainFactory.CreateArConnection();
                connection.Uuid = block.ArUuid.Uuid;
                connection.Type = block.ArType;
                connection.InitiatorStationName = block.InitiatorStationName;
                connection.IsValid = block.IsValid;
                // Only the first input or output CR sets the run state. Without one, the previous
                // value stays.
                var ioCr = block.IoCrBlocks.FirstOrDefault(p => p.IoCrType == IoCrTypeEnum.InputCr || p.IoCrType == IoCrTypeEnum.OutputCr);
                if (ioCr != null)
                {
                    connection.IsCpuInRunState = ioCr.DataStatus.ProviderState == ArProviderStateEnum.ProviderStateRun;
                }

                if (isNew)
                {
                    device.ArData.AddConnection(connection);
                }
            }

            foreach (var connection in known.Where(c => !arData.ArDataBlocks.Any(b => string.Equals(b.ArUuid.Uuid, c.Uuid, StringComparison.InvariantCultureIgnoreCase))))
            {
                device.ArData.RemoveConnection(connection);
            }

            // This is set even when the record has no blocks, and in that case every known
            // connection has been removed.
            device.ArData.IsChecked = true;
        }

        /// <summary>
        /// Modules are matched by slot: new ones are added, ones of the record's API that are no
        /// longer plugged removed; submodules are added or updated by subslot.
        /// </summary>
        private void ProcessModules(IScannerDevice device, RealIdentificationDataRecord record)
        {
            foreach (var plugged in record.Modules)
            {
                // Matching is by slot alone, so an existing module at that slot takes the record's
                // API.
                var module = device.ScannerModules.FirstOrDefault(p => p.SlotNumber == plugged.SlotNumber);
                if (module == null)
                {
                    module = this.domainFactory.CreateModule();
                    module.SlotNumber = plugged.SlotNumber;
                    device.AddModule(module);
                }

                module.Api = record.Api;
                module.ModuleIdentNumber = plugged.ModuleIdentNumber;
                // Submodules are only added or updated here, never removed.
                foreach (var submodule in plugged.Submodules)
                {
                    var current = module.Submodules.FirstOrDefault(p => p.SubslotNumber == submodule.SubslotNumber);
                    if (current == null)
                    {
                        current = this.domainFactory.CreateSubmodule();
                        current.SubslotNumber = submodule.SubslotNumber;
                        module.AddSubmodule(current);
                    }

                    current.SubmoduleIdentNumber = submodule.SubmoduleIdentNumber;
                }
            }

            // Only modules of this record's API are removed, so modules of other APIs stay. ToList
            // copies the selection before the device's collection changes.
            foreach (var module in device.ScannerModules.Where(m => m.Api == record.Api && record.Modules.All(p => p.SlotNumber != m.SlotNumber)).ToList())
            {
                device.RemoveModule(module);
            }
        }

        /// <summary>
        /// Ports are merged by port number and named after their vendor; the configuration counts
        /// as available when a port is not deactivated.
        /// </summary>
        private void ProcessPortConfiguration(IScannerModule module, PortConfigurationRecord record)
        {
            // Existing port configurations are updated by port number and never removed.
            foreach (var port in record.Ports.OrderBy(p => p.PortNumber))
            {
                var current = module.ScannerPortConfigurations.FirstOrDefault(p => p.PortNumber == port.PortNumber);
                if (current == null)
                {
                    current = this.domainFactory.CreatePortConfiguration();
                    current.PortNumber = port.PortNumber;
                    module.AddPortConfiguration(current);
                }

                current.DeviceId = port.DeviceId;
                current.VendorId = port.VendorId;
                // Without a vendor manager the whole chain gives null, so VendorName is cleared.
                current.VendorName = this.ioLinkVendorManager?.GetIoLinkVendorInfo((int)port.VendorId).CompanyName;
            }

            // A port list that is empty or all deactivated gives false. Readable is set whenever a
            // record was processed.
            module.IsPortConfigurationAvailable = record.Ports.Any(p => p.PortMode != 0);
            module.IsPortConfigurationReadable = true;
        }
    }
}
