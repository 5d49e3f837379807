/*
 * Turns a channel diagnosis into a ChannelError made of a message and a help text, both read from
 * localized resources. The public structure overload extracts the channel error type, extended
 * type and add value and passes them to the integer overload. The integer overload switches on the
 * channel error type and, for several types, hands off to a private decoder keyed on the extended
 * type, the severity or both. Some decoders format the add value into the message. Any combination
 * not covered yields null instead of an exception, so callers must handle a null result.
 */
using Dorroro.Common.CommunicationManager;
using Dorroro.Domain.Gsdml;
using Velteza.Common.Cache;
using Velteza.Network.Communication.PacketCommunication.Domain;
using Velteza.Scanner.Domain;
using PcapDotNet.Packets.PnioCm;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// This class decodes the <see cref="ExtChannelDiagnosisStructure"/> into <see cref="ChannelError"/>
    /// </summary>
    static class ExtChannelErrorTypeDecoder
    {
        /// <summary>
        /// Members without an explicit value follow the one before them. RemoteMismatch is 0x8001
        /// and the run ends with MulticastCrMismatch at 0x8005. NetworkComponentFunctionMismatch is
        /// 0x8008, and the members after 0x800A continue up to NestedDiagnosisIndication at 0x800E.
        /// The codes 0x8006 and 0x8009 have no member and fall to the decoder's default branch.
        /// </summary>
        private enum ChannelErrorType
        {
            DataTransmissionImpossible = 0x8000,
            RemoteMismatch,
            MediaRedundancyMismatch,
            SyncMismatch,
            IsochronousModeMismatch,
            MulticastCrMismatch,
            FiberOpticMismatch = 0x8007,
            NetworkComponentFunctionMismatch,
            DynamicFramePackingFunctionMismatch = 0x800A,
            MediaRedundancyWithPlannedDuplicationMismatch,
            SystemRedundancyMismatch,
            MultipleInterfaceMismatch,
            NestedDiagnosisIndication,
        }

        /// <summary>
        /// Decodes the given <see cref="ExtChannelDiagnosisStructure"/> into <see cref="ChannelError"/>
        /// </summary>
        /// <param name="diagnosis"> The <see cref="ExtChannelDiagnosisStructure"/> to decode</param>
        /// <returns>Decoded <see cref="ChannelError"/></returns>
        public static ChannelError DecodeErrorType(ExtChannelDiagnosisStructure diagnosis, SeverityType severity)
        {
            // Both enum fields are cast to int so the same integer overload also serves callers
            // that hold raw codes. The add value is passed on as it is.
            return DecodeErrorType((int) diagnosis.ChannelErrorType, (int) diagnosis.ExtChannelErrorType, diagnosis.ExtChannelAddValue, severity);
        }

        /// <summary>
        /// Six channel error types map to a fixed message and help pair and ignore the extended
        /// type, add value and severity; for example, 0x8004 always yields the CHET8004 pair. The
        /// other types depend on further inputs. Severity matters only for media redundancy, fiber
        /// optic and network component mismatches.
        /// </summary>
        public static ChannelError DecodeErrorType(int channelErrorType, int extChannelErrorType, uint extChannelAddValue, SeverityType severity)
        {
            // An int that matches no member still casts without error, so a value such as 0x8006
            // reaches the default case.
            switch ((ChannelErrorType) channelErrorType)
            {
                case ChannelErrorType.DataTransmissionImpossible:
                    return DecodeDataTransmissionImposibleError(extChannelErrorType);
                case ChannelErrorType.RemoteMismatch:
                    return DecodeRemoteMismatchError(extChannelErrorType, extChannelAddValue);
                case ChannelErrorType.MediaRedundancyMismatch:
                    return DecodeMediaRedundancyMismatchError(extChannelErrorType, severity);
                case ChannelErrorType.SyncMismatch:
                    return DecodeSyncMismatchError(extChannelErrorType);
                case ChannelErrorType.IsochronousModeMismatch:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8004,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8004Help);
                case ChannelErrorType.MulticastCrMismatch:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8005,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8005Help);
                case ChannelErrorType.FiberOpticMismatch:
                    // The fiber optic and network component decoders ignore the extended type
                    // entirely and use only the add value and the severity.
                    return DecodeFiberOpticMismatch(extChannelAddValue, severity);
                case ChannelErrorType.NetworkComponentFunctionMismatch:
                    return DecodeNetworkComponentFunctionMismatchError(extChannelAddValue,severity);
                case ChannelErrorType.DynamicFramePackingFunctionMismatch:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800A,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800AHelp);
                case ChannelErrorType.MediaRedundancyWithPlannedDuplicationMismatch:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800B,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800BHelp);
                case ChannelErrorType.SystemRedundancyMismatch:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800C,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800CHelp);
                case ChannelErrorType.MultipleInterfaceMismatch:
                    return DecodeMultipleInterfaceMismatchError(extChannelErrorType, extChannelAddValue);
                case ChannelErrorType.NestedDiagnosisIndication:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800E,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800EHelp);
                // An unknown channel error type returns null rather than a generic error.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only extended types 0x8000 to 0x8002 are known here; any other value returns null.
        /// </summary>
        private static ChannelError DecodeDataTransmissionImposibleError(int extChannelErrorType)
        {
            switch (extChannelErrorType)
            {
                case 0x8000:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8000ECHET8000,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8000ECHET8000Help);
                case 0x8001:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8000ECHET8001,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8000ECHET8001Help);
                case 0x8002:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8000ECHET8002,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8000ECHET8002Help);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Extended types 0x8000 to 0x8005, 0x8007 and 0x8008 are decoded; 0x8006 and any other
        /// value return null.
        /// </summary>
        private static ChannelError DecodeRemoteMismatchError(int extChannelErrorType, uint extChannelAddValue)
        {
            switch (extChannelErrorType)
            {
                case 0x8000:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8000,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8000Help);
                case 0x8001:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8001,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8001Help);
                case 0x8002:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8002,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8002Help);
                case 0x8003:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8003,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8003Help);
                case 0x8004:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8004,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8004Help);
                case 0x8005:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8005,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8005Help);
                case 0x8007:
                    // This is the only remote mismatch case that uses the add value. The message
                    // resource is used as a format string, and the add value fills its first
                    // placeholder, so a value of 3 appears as 3.
                    return new ChannelError(string.Format(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8007, extChannelAddValue),
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8007Help);
                case 0x8008:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8008,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8001ECHET8008Help);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The message depends only on the extended type, while the help text also depends on the
        /// severity. Known extended types are 0x8000, 0x8001 and 0x8003; 0x8002 and any other value
        /// return null.
        /// </summary>
        private static ChannelError DecodeMediaRedundancyMismatchError(int extChannelErrorType, SeverityType severity)
        {
            // Help starts empty, so a severity other than IsFault or NeedsMaintenanceDemanded,
            // such as MaintenanceRequired, still yields an error, only with empty help, rather
            // than null.
            string help = string.Empty;
            switch (extChannelErrorType)
            {
                case 0x8000:
                    // The two severity checks are separate ifs, but a severity can match at most
                    // one of them, so their order does not change the result.
                    if (severity == SeverityType.IsFault)
                    {
                        help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8000HelpSevF;
                    }
                    if (severity == SeverityType.NeedsMaintenanceDemanded)
                    {
                        help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8000HelpSevMD;
                    }
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8000,
                        help);
                case 0x8001:
                    if (severity == SeverityType.IsFault)
                    {
                        help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8001HelpSevF;
                    }
                    if (severity == SeverityType.NeedsMaintenanceDemanded)
                    {
                        help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8001HelpSevMD;
                    }
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8001,
                        help);
                case 0x8003:
                    if (severity == SeverityType.IsFault)
                    {
                        help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8003HelpSevF;
                    }
                    if (severity == SeverityType.NeedsMaintenanceDemanded)
                    {
                        help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8003HelpSevMD;
                    }
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8002ECHET8003,
                        help);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only extended types 0x8000 and 0x8003 are recognized; other values, including 0x8001 and
        /// 0x8002, return null.
        /// </summary>
        private static ChannelError DecodeSyncMismatchError(int extChannelErrorType)
        {
            switch (extChannelErrorType)
            {
                case 0x8000:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8003ECHET8000,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8003ECHET8000Help);
                case 0x8003:
                    return new ChannelError(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8003ECHET8003,
                        Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8003ECHET8003);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The uint add value arrives converted implicitly to double and is formatted into the
        /// message before severity is examined, so a value of 5 still prints as 5. Unlike the media
        /// redundancy decoder, a severity outside the three handled ones discards the message and
        /// returns null.
        /// </summary>
        private static ChannelError DecodeFiberOpticMismatch(double value, SeverityType severity)
        {
            string fault = string.Format(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8007,
                value);
            // Each handled severity pairs the same formatted message with its own help text.
            switch (severity)
            {
                case SeverityType.MaintenanceRequired:
                    return new ChannelError(fault, Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8007HelpSevMR);
                case SeverityType.NeedsMaintenanceDemanded:
                    return new ChannelError(fault, Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8007HelpSevMD);
                case SeverityType.IsFault:
                    return new ChannelError(fault, Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8007HelpSevF);
                default:
                    return null;
            }
        }

        /// <summary>
        /// IsFault gets its own help text, while MaintenanceRequired and NeedsMaintenanceDemanded
        /// share one. Any other severity returns null even though the message has already been
        /// formatted.
        /// </summary>
        private static ChannelError DecodeNetworkComponentFunctionMismatchError(uint value, SeverityType severity)
        {
            string fault = string.Format(Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8008,
                value);
            switch (severity)
            {
                case SeverityType.IsFault:
                    return new ChannelError(fault, Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8008HelpSevF);
                case SeverityType.MaintenanceRequired:
                case SeverityType.NeedsMaintenanceDemanded:
                    return new ChannelError(fault, Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET8008HelpSevMRMD);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Picks the message and help from the extended type first and returns null for anything
        /// outside 0x8000 to 0x8002 before the add value is looked at. It then appends a text
        /// chosen by the add value.
        /// </summary>
        private static ChannelError DecodeMultipleInterfaceMismatchError(int extChannelErrorType, uint extChannelAddValue)
        {
            string error;
            string help;
            switch (extChannelErrorType)
            {
                case 0x8000:
                    error = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DECHET8000;
                    help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DECHET8000Help;
                    break;
                case 0x8001:
                    error = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DECHET8001;
                    help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DECHET8001Help;
                    break;
                case 0x8002:
                    error = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DECHET8002;
                    help = Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DECHET8002Help;
                    break;
                default:
                    return null;
            }

            // Only an add value of exactly 1 selects the first text; 0, 2 or any other value
            // selects the second.
            string value = extChannelAddValue == 1 ?
                Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DE01 :
                Properties.Resources.Msg_DorroroCore_CommunicationManager_ExtChannelErrorTypeDecoder_CHET800DE02;
                
            // Joins the two parts with a spaced hyphen. For extended type 0x8001 with add value 1,
            // the message is the CHET800DECHET8001 text, then " - ", then the CHET800DE01 text.
            // The help text is left as chosen.
            error = string.Format("{0} - {1}", error, value);
                
            return new ChannelError(error, help);
        }
    }
}
