using System;
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Reads a diagnosis record and replaces the diagnostic entries of either the device or the
    /// module at Slot with the entries built from the response.
    /// </summary>
    internal class DeviceDiagnosticBufferReader : DeviceRecordReader
    {
        #region Private Members 
        /// <summary>
        /// Each new entry list is passed to this manager before it is assigned to the device or
        /// module.
        /// </summary>
        private readonly IDeviceDiagnosticDataManager deviceDiagnosticDataManager;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new <pre>DeviceDiagnosticBufferReader</pre> instance
        /// </summary>
        /// <param name="device">The scanner device instance asking for record data</param>
        /// <param name="api"> The API of the record data reading</param>
        /// <param name="slot"> The slot of the record data reading</param>
        /// <param name="subslot"> The subslot of the record data reading</param>
        /// <param name="index"> The index of the record data reading</param>
        /// <param name="deviceDiagnosticDataManager">Deviec diagnostic mangerr</param>
        /// <param name="ticket">A communication ticket used to track and fire all events related to this sending of the record data reading</param>
        public DeviceDiagnosticBufferReader(IDevice device, int api, int slot, int subslot, int index, IDeviceDiagnosticDataManager deviceDiagnosticDataManager, CommunicationTicket ticket)
        {
            this.deviceDiagnosticDataManager = deviceDiagnosticDataManager;
            Device                           = device;
            Api                              = api;
            Slot                             = slot;
            Subslot                          = subslot;
            Index                            = index;
            Ticket                           = ticket;
            Callback                         = FrameCallback;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The callback method from the wincap when a frame was received and pass the filter validation.
        /// </summary>
        /// <param name="scannerResponse">The response packet</param>
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            ReadFinished = true;
                var response = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc;
                // A new collection is built on every call, so entries replace the previous ones
                // rather than being appended. It stays empty when the record holds no data.
                SerializableCollection<DiagnosticEntry> newEntries = new SerializableCollection<DiagnosticEntry>();
                var iDevice = (Device as IDevice);
                // Make sure we're looking at the proper device and proper index
                if (iDevice != null && response != null && response.PnioCmImplicitRead.ReadResHeader != null)
                {
                    if (response.PnioCmImplicitRead.ReadResHeader.RecordDataLength != 0)
                    {
                        var deviceDiagnostic = response.PnioCmImplicitRead.DeviceDiagnosticRecord;
                        if (deviceDiagnostic != null)
                        {
                            // Structures are processed in channel-number order. ToList
                            // materializes the sorted sequence before iterating.
                            foreach (var data in deviceDiagnostic.DiagnosisData.OrderBy(p => p.ChannelNumber).ToList())
                            {
                                var all = GetListOfEntries(iDevice, data);
                                newEntries.AddItems(all);
                            }
                        }
                    }
                    else
                    {
                        // A zero-length record may raise a failure here. It then still falls
                        // through to the assignment below with an empty list, clearing the
                        // previous entries.
                        CheckResponseForErrors(response);
                    }

                    // In any case (invalid response or empty buffer) we should assign current entries
                    AsignEntriesToTheDevice(response, newEntries, iDevice);
                }
            // Success is set and a finished event is raised even after CheckResponseForErrors
            // reported a failure, so one read can produce both events.
            ReadSuccessfuly = true;
            IsFinished      = true;

            NotifyCommunicationFinished(scannerResponse);
        }

        #region Diagnostis Entries Construction methods
        /// <summary>
        /// Creates all Diagnostic entries of diferent types from the response
        /// </summary>
        /// <param name="device">The device that holds these diagnostic enriese</param>
        /// <param name="data">The response data</param>
        /// <returns>a list of diagnostic entries</returns>
        private List<DiagnosticEntry> GetListOfEntries(IDevice device, DiagnosisDataStructure data)
        {
            string vendorId = device.ManufacturerIDString;
            string deviceId = device.DeviceIDString;
            var entries     = new List<DiagnosticEntry>();

            // Only one list kind per structure is used, checked in this order. A structure with
            // both a channel list and an extended list yields only channel entries. A structure
            // with none of the three lists becomes a single manufacturer-specific entry.
            if (data.ChannelDiagnosisList != null)
            {
                // Channel Diagnosis 
                ProcessChannelDiagnosis(data, entries);
            }
            else if (data.ExtChannelDiagnosisList != null)
            {
                // Extended Channel Diagnosis
                ProcessExtChannelDiagnosis(data, entries, vendorId, deviceId, DiagnosticEntryType.Extended);
            }
            else if (data.QualifiedChannelDiagnosisList != null)
            {
                // Qualified Channel Diagnosis
                ProcessQualifiedChannelDiagnosis(data, entries, vendorId, deviceId, DiagnosticEntryType.Qualified);
            }
            else
            {
                // manufacturer-specific
                ProcessManufacturerSpecificDiagnosis(data, entries, vendorId, deviceId);
            }

            return entries;
        }

        /// <summary>
        /// Assigns all diagnostic entries that were read to the correct device / module
        /// </summary>
        /// <param name="response">The DeviceDiagnosticBuffer response packet</param>
        /// <param name="newEntries">The new list of entries</param>
        /// <param name="device">The device holding these entries</param>
        private void AsignEntriesToTheDevice(RpcDatagram response, SerializableCollection<DiagnosticEntry> newEntries, IDevice device)
        {
            // Reads whose header index is 63500 set the entries on the device itself. Any other
            // index sets them on the module whose ModuleIndex equals Slot.
            if (response.PnioCmImplicitRead.ReadResHeader.Index == 63500)
            {
                // Update GSDML diagnostic data.
                deviceDiagnosticDataManager.UpdateGsdmlDiagnosticData(device, newEntries);

                // This returns before NotifyDiagnosticEntries, which is called only on the module
                // path below.
                device.DiagnosticEntries = newEntries;
                return;
            }

            // The manager is updated before the assignment on both paths, so it sees the same list
            // the device or module receives.
            deviceDiagnosticDataManager.UpdateGsdmlDiagnosticData(device, newEntries);

            // If no module matches Slot, the entries are not stored anywhere, but
            // NotifyDiagnosticEntries is still called.
            var module = device.Modules.FirstOrDefault(p => p.ModuleIndex == Slot);
            if (module != null)
            {
                module.DiagnosticEntries = newEntries;
            }

            device.NotifyDiagnosticEntries();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks if there are any errors in the response packet
        /// </summary>
        /// <param name="response">The response from the pn devicediagnosticbuffer command</param>
        private void CheckResponseForErrors(RpcDatagram response)
        {
            // Only error codes 176 and 0 raise a failure. Any other value raises none, and the
            // read still ends as successful.
            if (response.PnioCmImplicitRead.Status.ErrorCode1 == 176)
            {
                NotifyCommunicationFailure(FailureType.NoDiagnosticData);
            }
            else if (response.PnioCmImplicitRead.Status.ErrorCode1 == 0)
            {
                NotifyCommunicationFailure(FailureType.DeviceUnreachable);
            }
        }

        /// <summary>
        /// Process channel diagnostic errors. 
        /// </summary>
        /// <param name="data">PN data structure</param>
        /// <param name="entries">Diagnostic entries list to process.</param>
        private void ProcessChannelDiagnosis(DiagnosisDataStructure data, List<DiagnosticEntry> entries)
        {
            // Each channel diagnosis becomes one entry, in channel-number order.
            foreach (var channelDiagnosis in data.ChannelDiagnosisList.OrderBy(p => p.ChannelNumber).ToList())
            {
                // TimeStamp is the local time of parsing, not a time taken from the device. Plain
                // channel entries carry no qualifier.
                DiagnosticEntry entry = new DiagnosticEntry
                                        {
                                            EntryType          = DiagnosticEntryType.Channel,
                                            Api                = data.Api,
                                            SlotNumber         = data.SlotNumber,
                                            SubslotNumber      = data.SubslotNumber,
                                            TimeStamp          = DateTime.Now,
                                            ChannelNumber      = channelDiagnosis.ChannelNumber,
                                            ErrorType          = channelDiagnosis.ChannelErrorType,
                                            Specifier          = channelDiagnosis.ChannelProperties.Specifier,
                                            Maintenance        = channelDiagnosis.ChannelProperties.Maintenance,
                                            Qualifier          = Qualifier.NotSupported
                                        };
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Process extended channel diagnostic errors. 
        /// </summary>
        /// <param name="data">PN data structure</param>
        /// <param name="entries">Diagnostic entries list to process.</param>
        /// <param name="vendorId">Device vendor id</param>
        /// <param name="deviceId">Device device id</param>
        /// <param name="entryType">Entry type</param>
        private void ProcessExtChannelDiagnosis(DiagnosisDataStructure data, List<DiagnosticEntry> entries, string vendorId, string deviceId, DiagnosticEntryType entryType)
        {
            foreach (var channelDiagnosis in data.ExtChannelDiagnosisList.OrderBy(p => p.ChannelNumber).ToList())
            {
                // Extended entries also carry the extended error type, the added value, and the
                // qualifier read from the item.
                DiagnosticEntry entry = new DiagnosticEntry
                                        {
                                            EntryType          = entryType,
                                            Api                = data.Api,
                                            SlotNumber         = data.SlotNumber,
                                            SubslotNumber      = data.SubslotNumber,
                                            TimeStamp          = DateTime.Now,
                                            ChannelNumber      = channelDiagnosis.ChannelNumber,
                                            ErrorType          = channelDiagnosis.ChannelErrorType,
                                            Specifier          = channelDiagnosis.ChannelProperties.Specifier,
                                            Maintenance        = channelDiagnosis.ChannelProperties.Maintenance,
                                            ExtErrorType       = channelDiagnosis.ExtChannelErrorType,
                                            ExtAddValue        = channelDiagnosis.ExtChannelAddValue,
                                            Qualifier          = channelDiagnosis.QualifiedChannelQualifier
                                        };
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Process qualified channel diagnostic errors. 
        /// </summary>
        /// <param name="data">PN data structure</param>
        /// <param name="entries">Diagnostic entries list to process.</param>
        /// <param name="vendorId">Device vendor id</param>
        /// <param name="deviceId">Device device id</param>
        /// <param name="entryType">Entry type</param>
        private void ProcessQualifiedChannelDiagnosis(DiagnosisDataStructure data, List<DiagnosticEntry> entries, string vendorId, string deviceId, DiagnosticEntryType entryType)
        {
            // Qualified entries fill the same fields as extended ones and differ only in the entry
            // type passed in.
            foreach (var channelDiagnosis in data.QualifiedChannelDiagnosisList.OrderBy(p => p.ChannelNumber).ToList())
            {
                DiagnosticEntry entry = new DiagnosticEntry
                                        {
                                            EntryType          = entryType,
                                            Api                = data.Api,
                                            SlotNumber         = data.SlotNumber,
                                            SubslotNumber      = data.SubslotNumber,
                                            TimeStamp          = DateTime.Now,
                                            ChannelNumber      = channelDiagnosis.ChannelNumber,
                                            ErrorType          = channelDiagnosis.ChannelErrorType,
                                            Specifier          = channelDiagnosis.ChannelProperties.Specifier,
                                            Maintenance        = channelDiagnosis.ChannelProperties.Maintenance,
                                            ExtErrorType       = channelDiagnosis.ExtChannelErrorType,
                                            ExtAddValue        = channelDiagnosis.ExtChannelAddValue,
                                            Qualifier          = channelDiagnosis.QualifiedChannelQualifier
                                        };
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Process manufacturer specific diagnostic errors.
        /// </summary>
        /// <param name="data">PN data structure</param>
        /// <param name="entries">Diagnostic entries list to process.</param>
        /// <param name="vendorId">Device vendor id</param>
        /// <param name="deviceId">Device device id</param>
        private void ProcessManufacturerSpecificDiagnosis(DiagnosisDataStructure data, ICollection<DiagnosticEntry> entries, string vendorId, string deviceId)
        {
            // One entry is built per structure, not per channel. ErrorType holds the user
            // structure identifier, and UserData is copied to a new array or left null when
            // absent.
            DiagnosticEntry entry = new DiagnosticEntry
                                    {
                                        EntryType          = DiagnosticEntryType.ManSpecific,
                                        Api                = data.Api,
                                        SlotNumber         = data.SlotNumber,
                                        SubslotNumber      = data.SubslotNumber,
                                        TimeStamp          = DateTime.Now,
                                        ChannelNumber      = data.ChannelNumber,
                                        ErrorType          = data.UserStructureIdentifier,
                                        Specifier          = data.ChannelProperties.Specifier,
                                        Maintenance        = data.ChannelProperties.Maintenance,
                                        UserData           = data.UserData?.ToArray(),
                                        Qualifier          = Qualifier.NotSupported
                                    };
            entries.Add(entry);
        }

        #endregion

        /// <summary>
        /// Notify all subscribers that communication of the device's diognostic buffer failed
        /// </summary>
        /// <param name="type">Failure type</param>
        internal override void NotifyCommunicationFailure(FailureType type)
        {
            // The failure event names the device but no module, even for module-level reads.
            CommunicationFailureEventArgs failureEventArgs = new CommunicationFailureEventArgs
                                                             {
                                                                 TypeOfFailure = type,
                                                                 Device        = Device,
                                                                 OperationType = Operation.DiagnosticBufferRead,
                                                                 Ticket        = Ticket
                                                             };
            OnCommunicationFailure(failureEventArgs);
        }

        /// <summary>
        /// Notify all subscribers that communication finished
        /// </summary>
        /// <param name="response">Response packet</param>
        internal override void NotifyCommunicationFinished(ScannerResponse response)
        {
            CommunicationFinishedEventArgs finishedEventArgs = new CommunicationFinishedEventArgs
                                                               {
                                                                   Response      = response,
                                                                   Device        = Device,
                                                                   OperationType = Operation.DiagnosticBufferRead,
                                                                   Ticket        = Ticket
                                                               };
            OnCommunicationFinished(finishedEventArgs);
        }
        #endregion
    }
}
