/*
 * Resolves readable error text, help text and severity for a device's diagnostic entries and
 * writes them back onto each entry. Each public overload loops over entries and sends each one, by
 * its EntryType, to a channel, extended-channel or manufacturer-specific handler. The channel
 * handlers try a built-in decoder first and fall back to the device's GSDML data through the
 * injected manager, while the manufacturer-specific handler relies only on GSDML. Severity comes
 * from the entry's maintenance type and, for qualified maintenance, its qualifier. Only the
 * IDevice overload that takes an entry list calls NotifyDiagnosticEntries when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorroro.Common.Interfaces;
using Dorroro.Core.Properties;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;

using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.Profiles.Utils;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Domain;

namespace Dorroro.Core.CommunicationManager
{
    public class DeviceDiagnosticDataManager : IDeviceDiagnosticDataManager, IDiagnosticDataManager
    {
        private readonly IGsdmlManager gsdmlManager;

        public DeviceDiagnosticDataManager(IGsdmlManager gsdmlManager)
        {
            this.gsdmlManager = gsdmlManager;
        }

        /// <summary>
        /// Handles devices one at a time, so each device raises its own notification after its own
        /// entries are updated.
        /// </summary>
        public void UpdateGsdmlDiagnosticData(IEnumerable<IDevice> devices)
        {
            foreach (var device in devices)
            {
                UpdateGsdmlDiagnosticData(device);
            }
        }

        public void UpdateGsdmlDiagnosticData(IDevice device)
        {
            UpdateGsdmlDiagnosticData(device, device.DiagnosticEntries);
        }

        /// <summary>
        /// Entry types not named in the switch are left untouched. DeviceID and ManufacturerID are
        /// narrowed to ushort because the GSDML lookups take 16-bit ids.
        /// </summary>
        public void UpdateGsdmlDiagnosticData(IDevice device, IList<DiagnosticEntry> diagnosticEntries)
        {
            foreach (var entry in diagnosticEntries)
            {
                switch (entry.EntryType)
                {
                    case DiagnosticEntryType.Normal:
                    case DiagnosticEntryType.Channel:
                    case DiagnosticEntryType.ChannelDiagnosis:
                        UpdateChannelDiagnosis(entry, (ushort) device.DeviceID, (ushort)device.ManufacturerID);
                        break;
                    case DiagnosticEntryType.Extended:
                    case DiagnosticEntryType.ExtendedMultiple:
                    case DiagnosticEntryType.ExtChannelDiagnosis:
                    case DiagnosticEntryType.Qualified:
                    case DiagnosticEntryType.QualifiedChannelDiagnosis:
                        UpdateExtChannelDiagnosis(entry, (ushort)device.DeviceID, (ushort)device.ManufacturerID);
                        break;
                    case DiagnosticEntryType.Auxiliary:
                    case DiagnosticEntryType.ManSpecific:
                    case DiagnosticEntryType.ManufacturerSpecificDiagnosis:
                        UpdateManufacturerSpecificDiagnosis(entry, (ushort)device.DeviceID, (ushort)device.ManufacturerID);
                        break;
                }
            }

            // Runs once after the whole list has been processed, even when the list is empty.
            device.NotifyDiagnosticEntries();
        }

        private void UpdateChannelDiagnosis(IScannerDiagnosticEntry entry, ushort deviceId, ushort vendorId)
        {
            // first try to read as default channel error type
            var errorType = ChannelErrorTypeDecoder.DecodeErrorType(entry.ErrorType);
            // A GSDML result is accepted only if it is a ChannelError; any other type leaves
            // errorType null and the entry falls through to the unknown-type message.
            if (errorType == null)
            {
                // second try to read as standardized error type
                var sClass = gsdmlManager.GetChannelError(vendorId, deviceId, entry.ErrorType, entry.Api);
                if (sClass is ChannelError errorClass)
                {
                    errorType = errorClass;
                }
            }

            if (errorType != null)
            {
                entry.ErrorText = errorType.ErrorText;
                entry.HelpText = errorType.HelpText;
                // Severity depends only on Maintenance and Qualifier, not on which source decoded
                // the error type.
                entry.Severity = ResolveSeverity(entry.Maintenance, entry.Qualifier);
                // set ExtAddValueArray.Value as SubElements
                ChannelErrorTextHelper.ProcessExtAddValue(entry, errorType);
            }
            else
            {
                // The error type is shown as four uppercase hex digits with a 0x prefix, so 26
                // becomes "0x001A". HelpText and Severity keep whatever values they had before.
                entry.ErrorText = string.Format(Resources.Msg_DorroroCore_CommunicationManager_DeviceDiagnosticBufferReader_UnkownChannelErrorType, $"0x{entry.ErrorType:X4}");
            }
        }

        private void UpdateExtChannelDiagnosis(IScannerDiagnosticEntry entry, ushort deviceId, ushort vendorId)
        {
            // Severity is worked out before decoding because the built-in extended decoder takes
            // it as an input, and the same value is stored on the entry on success.
            var severity = ResolveSeverity(entry.Maintenance, entry.Qualifier);

            // first try to read as default extended channel error type
            var extErrorType = ExtChannelErrorTypeDecoder.DecodeErrorType(entry.ErrorType, entry.ExtErrorType, entry.ExtAddValue, severity);
            if (extErrorType == null)
            {
                // second try to read as standardized error type
                var sClass = gsdmlManager.GetExtChannelError(vendorId, deviceId, entry.ErrorType, entry.ExtErrorType, entry.Api);
                if (sClass is ChannelError errorClass)
                {
                    extErrorType = errorClass;
                }
            }

            if (extErrorType != null)
            {
                entry.ErrorText = extErrorType.ErrorText;
                entry.HelpText = extErrorType.HelpText;
                entry.Severity = severity;
            }
            else
            {
                // Both codes go out as four-digit hex with no 0x prefix, for example 0x0010 and
                // 0x8001 appear as "0010" and "8001".
                entry.ErrorText = string.Format(Resources.Msg_DorroroCore_CommunicationManager_DeviceDiagnosticBufferReader_UnkownChannelErrorType02, entry.ErrorType.ToString("X4"), entry.ExtErrorType.ToString("X4"));
            }
        }

        private void UpdateManufacturerSpecificDiagnosis(IScannerDiagnosticEntry entry, ushort deviceId, ushort vendorId)
        {
            // Only ErrorType is used as the key here, not ExtErrorType or Api.
            var auxFormat = gsdmlManager.GetManufacturerSpecificDiagnosis(vendorId, deviceId, entry.ErrorType);
            // Begins with a space so the decoded number is separated from the format name in the
            // text.
            var valueString = " ";
            if (auxFormat != null)
            {
                switch (auxFormat.DataType)
                {
                    case "Unsigned8":
                        // The value is read from the start of UserData, which must hold at least
                        // as many bytes as the data type needs.
                        valueString += entry.UserData[0];
                        break;
                    case "Unsigned16":
                        byte[] b = entry.UserData.GetBytes(0, 2);
                        // UserData is read as big-endian and reversed before BitConverter, which
                        // follows host byte order. On a little-endian host, bytes 01 02 become 02
                        // 01 and decode to 258, giving text such as "Name 258".
                        Array.Reverse(b);
                        valueString += BitConverter.ToUInt16(b, 0);
                        break;
                    case "Unsigned32":
                        b = entry.UserData.GetBytes(0, 4);
                        Array.Reverse(b);
                        valueString += BitConverter.ToUInt32(b, 0);
                        break;
                    default:
                        // For an unsupported data type the text is the format name followed by a
                        // single space, with no value.
                        valueString = " ";
                        break;
                }

                entry.ErrorText = auxFormat.Name + valueString;
                // The qualifier is replaced with None, so an entry with Qualified maintenance ends
                // up with SeverityType.None here. HelpText is not set on this path.
                entry.Severity = ResolveSeverity(entry.Maintenance, Qualifier.None);
            }
            else
            {
                entry.ErrorText = string.Format(Resources.Msg_DorroroCore_CommunicationManager_DeviceDiagnosticBufferReader_UnkownUserStructureIdentifier, entry.ErrorType.ToString("X4"));
            }
        }

        /// <summary>
        /// Maps Diagnosis to IsFault, CheckFunction to Warning and Demanded to
        /// NeedsMaintenanceDemanded. Qualified defers to the qualifier, and every other maintenance
        /// value maps to None.
        /// </summary>
        private static SeverityType ResolveSeverity(MaintenanceType maintenance, Qualifier qualifier)
        {
            SeverityType minSeverity;
            switch (maintenance)
            {
                case MaintenanceType.Diagnosis:
                    minSeverity = SeverityType.IsFault;
                    break;
                case MaintenanceType.CheckFunction:
                    minSeverity = SeverityType.Warning;
                    break;
                case MaintenanceType.Demanded:
                    minSeverity = SeverityType.NeedsMaintenanceDemanded;
                    break;
                case MaintenanceType.Qualified:
                    minSeverity = ResolveSeverityAccordingToQualifier(qualifier);
                    break;
                default:
                    minSeverity = SeverityType.None;
                    break;
            }

            return minSeverity;
        }

        /// <summary>
        /// Only the three listed qualifier values give a maintenance severity; any other qualifier,
        /// including None, gives SeverityType.None.
        /// </summary>
        private static SeverityType ResolveSeverityAccordingToQualifier(Qualifier qualifier)
        {
            SeverityType minSeverity;
            switch (qualifier)
            {
                case Qualifier.Cb0Qc1:
                    minSeverity = SeverityType.MaintenanceRequired;
                    break;
                case Qualifier.Cb1Qc1:
                    minSeverity = SeverityType.MaintenanceRequired01;
                    break;
                case Qualifier.Cb0Qc2:
                    minSeverity = SeverityType.MaintenanceRequired02;
                    break;
                default:
                    minSeverity = SeverityType.None;
                    break;
            }

            return minSeverity;
        }

        /// <summary>
        /// Uses the same dispatch as the IDevice overload, but for scanner-level devices and
        /// entries, and raises no notification afterwards.
        /// </summary>
        public void UpdateGsdmlDiagnosticData(IScannerDevice device, IList<IScannerDiagnosticEntry> diagnosticEntries)
        {
            foreach (var entry in diagnosticEntries)
            {
                switch (entry.EntryType)
                {
                    case DiagnosticEntryType.Normal:
                    case DiagnosticEntryType.Channel:
                    case DiagnosticEntryType.ChannelDiagnosis:
                        UpdateChannelDiagnosis(entry, (ushort)device.DeviceID, (ushort)device.ManufacturerID);
                        break;
                    case DiagnosticEntryType.Extended:
                    case DiagnosticEntryType.ExtendedMultiple:
                    case DiagnosticEntryType.ExtChannelDiagnosis:
                    case DiagnosticEntryType.Qualified:
                    case DiagnosticEntryType.QualifiedChannelDiagnosis:
                        UpdateExtChannelDiagnosis(entry, (ushort)device.DeviceID, (ushort)device.ManufacturerID);
                        break;
                    case DiagnosticEntryType.Auxiliary:
                    case DiagnosticEntryType.ManSpecific:
                    case DiagnosticEntryType.ManufacturerSpecificDiagnosis:
                        UpdateManufacturerSpecificDiagnosis(entry, (ushort)device.DeviceID, (ushort)device.ManufacturerID);
                        break;
                }
            }
        }
    }
}
