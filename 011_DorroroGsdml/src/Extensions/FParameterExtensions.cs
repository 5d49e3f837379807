/*
 * Builds the fixed set of F-parameter ModuleParameter objects from parsed F_ParameterRecordData
 * entries. Each builder takes the same steps. It uses a default-constructed record when the parsed
 * one is null, then copies the default, allowed values and flags. It then applies fixed text, data
 * type and position, and forces Visible and Changeable to true. Byte 0 holds F_Check_iPar, SIL,
 * CRC length and CRC seed at bits 1, 2, 4 and 6. Byte 1 holds Passivation, Block ID and Par
 * version at bits 0, 3 and 6. Source address, destination address and the two watchdog times start
 * at bytes 2, 4, 6 and 8, and the two CRCs start at a byte given by the caller.
 */
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.Gsdml.Properties;
using Dorroro.Utilities.SerializableCollections;

namespace Dorroro.Gsdml.Extensions
{
    public static class FParameterExtensions
    {
        /// <summary>
        /// No fixed allowed-value list is set here, so the allowed values come only from
        /// ParseAllowedValues on the record's AllowedValues.
        /// </summary>
        public static ModuleParameter GetFBlockIdParameter(this F_ParameterRecordDataTF_Block_ID blockIdParsed, IGsdmlParserData parserData)
        {
            // A null record is replaced by a default-constructed one so that the property reads
            // below never run against null. In that case DefaultValue, AllowedValues and the flags
            // carry whatever that constructor sets.
            var blockId = blockIdParsed == null ? new F_ParameterRecordDataTF_Block_ID() : blockIdParsed;
            var moduleParameter = new ModuleParameter();
            moduleParameter.DefaultValue = blockId.DefaultValue;
            // Value starts equal to DefaultValue, so the two match until the value is edited.
            moduleParameter.Value = moduleParameter.DefaultValue;
            moduleParameter.ParseAllowedValues(parserData, string.Empty, blockId.AllowedValues);
            moduleParameter.Changeable = blockId.Changeable;
            moduleParameter.Visible = blockId.Visible;

            // Own settings
            moduleParameter.TextId = "F_ParameterRecordDataTF_Block_ID";
            moduleParameter.Description = Resources.Msg_Dorroro_Gsdml_FParameters_BlockIdDescription;
            moduleParameter.Help = Resources.Msg_Dorroro_Gsdml_FParameters_BlockIdHelp;
            moduleParameter.DataType = ModuleParameterDataType.BitArea;
            // The position is fixed: a BitArea starting at bit 3 of byte 1, whose width is not set
            // in this method.
            moduleParameter.ByteOffset = 1;
            moduleParameter.BitOffset = 3;

            // Requirement F_Block_ID visible must always be True
            moduleParameter.Visible = true;

            // Changeable is forced on in the same way as Visible, so neither flag copied from the
            // record survives into the result.
            moduleParameter.Changeable = true;

            return moduleParameter;
        }

        public static ModuleParameter GetFCheckiParParameter(this F_ParameterRecordDataTF_Check_iPar fCheckiParParsed, IGsdmlParserData parserData)
        {
            // Uses the same null fallback as the other builders, so a profile without this record
            // still yields a usable parameter.
            var fCheckiPar = fCheckiParParsed == null ? new F_ParameterRecordDataTF_Check_iPar() : fCheckiParParsed;
            var moduleParameter = new ModuleParameter();
            moduleParameter.DefaultValue = fCheckiPar.DefaultValue;
            moduleParameter.Value = moduleParameter.DefaultValue;
            moduleParameter.ParseAllowedValues(parserData, string.Empty, fCheckiPar.AllowedValues);
            moduleParameter.Changeable = fCheckiPar.Changeable;
            moduleParameter.Visible = fCheckiPar.Visible;

            // Own settings
            moduleParameter.TextId = "F_ParameterRecordDataTF_Check_iPar";
            moduleParameter.Description = Resources.Msg_Dorroro_Gsdml_FParameters_CheckiParDescription;
            moduleParameter.Help = Resources.Msg_Dorroro_Gsdml_FParameters_CheckiParHelp;
            // This is a single Bit at bit 1 of byte 0, the lowest position used by any builder
            // here.
            moduleParameter.DataType = ModuleParameterDataType.Bit;
            moduleParameter.ByteOffset = 0;
            moduleParameter.BitOffset = 1;
            // The parsed allowed values are replaced by two fixed entries whose display key and
            // stored value are the same string.
            moduleParameter.AllowedValues = new SerializableDictionary<string, string>
            {
                { "NoCheck", "NoCheck" },
                { "Check", "Check" }
            };
            // LimitedAllowedValues is given the same dictionary, so the restricted choice equals
            // the full fixed choice.
            moduleParameter.LimitedAllowedValues = moduleParameter.AllowedValues;

            // Requirement F_Check_iPar visible must always be True
            moduleParameter.Visible = true;

            // Changeable is forced on, which overrides the record's Changeable copied above.
            moduleParameter.Changeable = true;

            return moduleParameter;
        }

        public static ModuleParameter GetFCrcLength(this F_ParameterRecordDataTF_CRC_Length fCrcLengthParsed, IGsdmlParserData parserData)
        {
            var fCrcLength = fCrcLengthParsed == null ? new F_ParameterRecordDataTF_CRC_Length() : fCrcLengthParsed;
            var crcLength = new ModuleParameter();
            crcLength.DefaultValue = fCrcLength.DefaultValue;
            crcLength.Value = crcLength.DefaultValue;
            crcLength.ParseAllowedValues(parserData, string.Empty, fCrcLength.AllowedValues);
            crcLength.Changeable = fCrcLength.Changeable;
            crcLength.Visible = fCrcLength.Visible;

            // Own settings
            crcLength.TextId = "F_ParameterRecordDataTF_CRC_Length";
            crcLength.Description = Resources.Msg_Dorroro_Gsdml_FParameters_CrcLengthDescription;
            crcLength.Help = Resources.Msg_Dorroro_Gsdml_FParameters_CrcLengthHelp;
            // This BitArea starts at bit 4 of byte 0, above SIL at bit 2 and below CRC seed at bit
            // 6.
            crcLength.DataType = ModuleParameterDataType.BitArea;
            crcLength.ByteOffset = 0;
            crcLength.BitOffset = 4;

            // Here the display key differs from the stored value: choosing "3-Byte-CRC" stores
            // "Item3ByteCRC".
            crcLength.AllowedValues = new SerializableDictionary<string, string>
            {
                { "3-Byte-CRC", "Item3ByteCRC" },
                { "4-Byte-CRC", "Item4ByteCRC" }
            };
            // The limited choice is the same fixed pair, so no CRC length option is hidden.
            crcLength.LimitedAllowedValues = crcLength.AllowedValues;

            // Requirement F_CRC_Length visible must always be True
            crcLength.Visible = true;

            crcLength.Changeable = true;

            return crcLength;
        }

        public static ModuleParameter GetFCrcSeed(this F_ParameterRecordDataTF_CRC_Seed fCrcSeedParsed, IGsdmlParserData parserData)
        {
            var fCrcSeed = fCrcSeedParsed == null ? new F_ParameterRecordDataTF_CRC_Seed() : fCrcSeedParsed;
            var crcSeed = new ModuleParameter();
            crcSeed.DefaultValue = fCrcSeed.DefaultValue;
            crcSeed.Value = crcSeed.DefaultValue;
            crcSeed.ParseAllowedValues(parserData, string.Empty, fCrcSeed.AllowedValues);
            crcSeed.Changeable = fCrcSeed.Changeable;
            crcSeed.Visible = fCrcSeed.Visible;

            // Own settings
            crcSeed.TextId = "F_ParameterRecordDataTF_CRC_Seed";
            crcSeed.Description = Resources.Msg_Dorroro_Gsdml_FParameters_CrcSeedDescription;
            crcSeed.Help = Resources.Msg_Dorroro_Gsdml_FParameters_CrcSeedHelp;
            // This is a single Bit at bit 6 of byte 0, directly above the CRC length area that
            // starts at bit 4.
            crcSeed.DataType = ModuleParameterDataType.Bit;
            crcSeed.ByteOffset = 0;
            crcSeed.BitOffset = 6;

            // As with CRC length, the key differs from the value: "CRC-Seed24/32" stores
            // "CRCSeed2432".
            crcSeed.AllowedValues = new SerializableDictionary<string, string>
            {
                { "CRC-Seed16", "CRCSeed16" },
                { "CRC-Seed24/32", "CRCSeed2432" }
            };
            crcSeed.LimitedAllowedValues = crcSeed.AllowedValues;

            // Requirement F_CRC_Seed visible must always be True
            crcSeed.Visible = true;

            crcSeed.Changeable = true;

            return crcSeed;
        }

        public static ModuleParameter GetFDestAddr(this F_ParameterRecordDataTF_Dest_Add fDestAddParsed, IGsdmlParserData parserData)
        {
            var fDestAdd = fDestAddParsed == null ? new F_ParameterRecordDataTF_Dest_Add() : fDestAddParsed;
            var destAdd = new ModuleParameter();
            destAdd.DefaultValue = fDestAdd.DefaultValue;
            destAdd.Value = destAdd.DefaultValue;
            destAdd.ParseAllowedValues(parserData, string.Empty, fDestAdd.AllowedValues);
            destAdd.Changeable = fDestAdd.Changeable;
            destAdd.Visible = fDestAdd.Visible;

            // Own settings
            destAdd.TextId = "F_ParameterRecordDataTF_Dest_Add";
            destAdd.Description = Resources.Msg_Dorroro_Gsdml_FParameters_DestAddDescription;
            destAdd.Help = Resources.Msg_Dorroro_Gsdml_FParameters_DestAddHelp;
            // This is a 16-bit integer with no BitOffset. Because GetDataTypeLength gives
            // Integer16 two bytes, it occupies bytes 4 and 5, right after the source address at
            // bytes 2 and 3.
            destAdd.DataType = ModuleParameterDataType.Integer16;
            destAdd.ByteOffset = 4;

            // Requirement F_Dest_Add visible must always be True
            destAdd.Visible = true;

            // Changeable is forced on, which discards the record's own setting.
            destAdd.Changeable = true;

            return destAdd;
        }

        /// <summary>
        /// This is one of only two builders that take a byteOffset, because its position is not
        /// fixed in this class.
        /// </summary>
        public static ModuleParameter GetFiParCrc(this F_ParameterRecordDataTF_iPar_CRC fiParCrcParsed, IGsdmlParserData parserData, int byteOffset)
        {
            var fiParCrc = fiParCrcParsed == null ? new F_ParameterRecordDataTF_iPar_CRC() : fiParCrcParsed;
            var iParCrc = new ModuleParameter();
            iParCrc.DefaultValue = fiParCrc.DefaultValue;
            iParCrc.Value = iParCrc.DefaultValue;
            iParCrc.ParseAllowedValues(parserData, string.Empty, fiParCrc.AllowedValues);
            iParCrc.Changeable = fiParCrc.Changeable;
            iParCrc.Visible = fiParCrc.Visible;

            // Own settings
            iParCrc.TextId = "F_ParameterRecordDataTF_iPar_CRC";
            iParCrc.Description = Resources.Msg_Dorroro_Gsdml_FParameters_IParCrcDescription;
            iParCrc.Help = Resources.Msg_Dorroro_Gsdml_FParameters_IParCrcHelp;
            // As an Integer32 it spans four bytes from the given offset; for example, byteOffset
            // 12 covers bytes 12 to 15.
            iParCrc.DataType = ModuleParameterDataType.Integer32;
            iParCrc.ByteOffset = byteOffset;

            // Requirement F_iPar_CRC visible must always be True
            iParCrc.Visible = true;

            iParCrc.Changeable = true;

            return iParCrc;
        }

        /// <summary>
        /// Works like GetFiParCrc, but the value is 16 bits wide.
        /// </summary>
        public static ModuleParameter GetFParCrc(this F_ParameterRecordDataTF_Par_CRC fParCrcParsed, IGsdmlParserData parserData, int byteOffset)
        {
            var fParCrc = fParCrcParsed == null ? new F_ParameterRecordDataTF_Par_CRC() : fParCrcParsed;
            var parCrc = new ModuleParameter();
            parCrc.DefaultValue = fParCrc.DefaultValue;
            parCrc.Value = parCrc.DefaultValue;
            parCrc.ParseAllowedValues(parserData, string.Empty, fParCrc.AllowedValues);
            parCrc.Changeable = fParCrc.Changeable;
            parCrc.Visible = fParCrc.Visible;

            // Own settings
            parCrc.TextId = "F_ParameterRecordDataTF_Par_CRC";
            parCrc.Description = Resources.Msg_Dorroro_Gsdml_FParameters_ParCrcDescription;
            parCrc.Help = Resources.Msg_Dorroro_Gsdml_FParameters_ParCrcHelp;
            // As an Integer16 it spans two bytes; for example, byteOffset 10 covers bytes 10 and
            // 11.
            parCrc.DataType = ModuleParameterDataType.Integer16;
            parCrc.ByteOffset = byteOffset;

            // Requirement F_Par_CRC visible must always be True
            parCrc.Visible = true;

            parCrc.Changeable = true;

            return parCrc;
        }

        public static ModuleParameter GetFParVersion(this F_ParameterRecordDataTF_Par_Version fParVersionParsed, IGsdmlParserData parserData)
        {
            var fParVersion = fParVersionParsed == null ? new F_ParameterRecordDataTF_Par_Version() : fParVersionParsed;
            var parVersion = new ModuleParameter();
            parVersion.DefaultValue = fParVersion.DefaultValue;
            parVersion.Value = parVersion.DefaultValue;
            parVersion.ParseAllowedValues(parserData, string.Empty, fParVersion.AllowedValues);
            parVersion.Changeable = fParVersion.Changeable;
            parVersion.Visible = fParVersion.Visible;

            // Own settings
            parVersion.TextId = "F_ParameterRecordDataTF_Par_Version";
            parVersion.Description = Resources.Msg_Dorroro_Gsdml_FParameters_ParVersionDescription;
            parVersion.Help = Resources.Msg_Dorroro_Gsdml_FParameters_ParVersionHelp;
            // This BitArea starts at bit 6 of byte 1, above Block ID at bit 3.
            parVersion.DataType = ModuleParameterDataType.BitArea;
            parVersion.ByteOffset = 1;
            parVersion.BitOffset = 6;

            // The stored values here are numeric strings: "V1-mode" stores "0" and "V2-mode"
            // stores "1".
            parVersion.AllowedValues = new SerializableDictionary<string, string>
            {
                { "V1-mode", "0" },
                { "V2-mode", "1" }
            };
            // The limited choice equals the full two-entry list.
            parVersion.LimitedAllowedValues = parVersion.AllowedValues;

            // Requirement F_Par_Version visible must always be True
            parVersion.Visible = true;

            parVersion.Changeable = true;

            return parVersion;
        }

        public static ModuleParameter GetPassivationParameter(this F_ParameterRecordDataTF_Passivation passivationParsed, IGsdmlParserData parserData)
        {
            var passivation = passivationParsed == null ? new F_ParameterRecordDataTF_Passivation() : passivationParsed;
            var moduleParameter = new ModuleParameter();
            moduleParameter.DefaultValue = passivation.DefaultValue;
            moduleParameter.Value = moduleParameter.DefaultValue;
            // The allowed values are replaced below, and as for the other Bit parameters,
            // LimitedAllowedValues is reassigned to the same fixed list.
            moduleParameter.ParseAllowedValues(parserData, string.Empty, passivation.AllowedValues);
            moduleParameter.Changeable = passivation.Changeable;

            moduleParameter.Visible = passivation.Visible;

            // Own settings
            moduleParameter.TextId = "F_ParameterRecordDataTF_Passivation";
            moduleParameter.Description = Resources.Msg_Dorroro_Gsdml_FParameters_PassivationDescription;
            moduleParameter.Help = Resources.Msg_Dorroro_Gsdml_FParameters_PassivationHelp;
            moduleParameter.AllowedValues = new SerializableDictionary<string, string>
            {
                { "DeviceModule", "DeviceModule" },
                { "Channel", "Channel" }
            };
            moduleParameter.LimitedAllowedValues = moduleParameter.AllowedValues;
            // This is a single Bit at bit 0 of byte 1, below Block ID at bit 3 and Par version at
            // bit 6.
            moduleParameter.DataType = ModuleParameterDataType.Bit;
            moduleParameter.ByteOffset = 1;
            moduleParameter.BitOffset = 0;

            // Requirement F_Passivation visible must always be True
            moduleParameter.Visible = true;

            // Changeable is forced on, which overrides the record's value copied above.
            moduleParameter.Changeable = true;

            return moduleParameter;
        }

        public static ModuleParameter GetSilParameter(this F_ParameterRecordDataTF_SIL silParsed, IGsdmlParserData parserData)
        {
            var sil = silParsed == null ? new F_ParameterRecordDataTF_SIL() : silParsed;
            var silParameter = new ModuleParameter();
            silParameter.DefaultValue = sil.DefaultValue;
            silParameter.Value = silParameter.DefaultValue;
            silParameter.ParseAllowedValues(parserData, string.Empty, sil.AllowedValues);
            silParameter.Changeable = sil.Changeable;
            silParameter.Visible = sil.Visible;

            // Own settings
            silParameter.TextId = "F_ParameterRecordDataTF_SIL";
            silParameter.Description = Resources.Msg_Dorroro_Gsdml_FParameters_SilDescription;
            silParameter.Help = Resources.Msg_Dorroro_Gsdml_FParameters_SilHelp;
            // This BitArea starts at bit 2 of byte 0. It sits between F_Check_iPar at bit 1 and
            // CRC length at bit 4, so bits 2 and 3 are free for it.
            silParameter.DataType = ModuleParameterDataType.BitArea;
            silParameter.ByteOffset = 0;
            silParameter.BitOffset = 2;

            // There are four fixed choices with the same key and value, and NoSIL is listed last.
            silParameter.AllowedValues = new SerializableDictionary<string, string>
            {
                { "SIL1", "SIL1" },
                { "SIL2", "SIL2" },
                { "SIL3", "SIL3" },
                { "NoSIL", "NoSIL" }
            };
            // The limited choice is the same four entries.
            silParameter.LimitedAllowedValues = silParameter.AllowedValues;

            // Requirement F_SIL visible must always be True
            silParameter.Visible = true;

            silParameter.Changeable = true;

            return silParameter;
        }

        public static ModuleParameter GetFSourceAdd(this F_ParameterRecordDataTF_Source_Add fSourceAddParsed, IGsdmlParserData parserData)
        {
            var fSourceAdd = fSourceAddParsed == null ? new F_ParameterRecordDataTF_Source_Add() : fSourceAddParsed;
            var sourceAdd = new ModuleParameter();
            sourceAdd.DefaultValue = fSourceAdd.DefaultValue;
            sourceAdd.Value = sourceAdd.DefaultValue;
            sourceAdd.ParseAllowedValues(parserData, string.Empty, fSourceAdd.AllowedValues);
            sourceAdd.Changeable = fSourceAdd.Changeable;
            sourceAdd.Visible = fSourceAdd.Visible;

            // Own settings
            sourceAdd.TextId = "F_ParameterRecordDataTF_Source_Add";
            sourceAdd.Description = Resources.Msg_Dorroro_Gsdml_FParameters_SourceAddDescription;
            sourceAdd.Help = Resources.Msg_Dorroro_Gsdml_FParameters_SourceAddHelp;
            // This is a 16-bit integer at byte 2, the first field after the two bit-packed bytes 0
            // and 1.
            sourceAdd.DataType = ModuleParameterDataType.Integer16;
            sourceAdd.ByteOffset = 2;

            // Requirement F_Source_Add visible must always be True
            sourceAdd.Visible = true;

            // Changeable is forced on regardless of the record.
            sourceAdd.Changeable = true;

            return sourceAdd;
        }

        public static ModuleParameter GetWdTime(this F_ParameterRecordDataTF_WD_Time wdTimeParsed, IGsdmlParserData parserData)
        {
            var wdTime = wdTimeParsed == null ? new F_ParameterRecordDataTF_WD_Time() : wdTimeParsed;
            var moduleParameter = new ModuleParameter();
            moduleParameter.DefaultValue = wdTime.DefaultValue;
            // Value is set to 2500 instead of the record's DefaultValue. Unlike most builders
            // here, Value and DefaultValue can therefore differ from the start.
            moduleParameter.Value = 2500;
            moduleParameter.ParseAllowedValues(parserData, string.Empty, wdTime.AllowedValues);
            moduleParameter.Changeable = wdTime.Changeable;

            moduleParameter.Visible = wdTime.Visible;

            // Own settings
            moduleParameter.TextId = "F_ParameterRecordDataTF_WD_Time";
            moduleParameter.Description = Resources.Msg_Dorroro_Gsdml_FParameters_WdTimeDescription;
            moduleParameter.Help = Resources.Msg_Dorroro_Gsdml_FParameters_WdTimeHelp;
            // This is a 16-bit integer at byte 6, after the destination address at bytes 4 and 5.
            moduleParameter.DataType = ModuleParameterDataType.Integer16;
            moduleParameter.ByteOffset = 6;

            // Requirement F_WD_Time visible must always be True
            moduleParameter.Visible = true;

            moduleParameter.Changeable = true;

            return moduleParameter;
        }

        /// <summary>
        /// Takes the same record type as GetWdTime and reuses its description and help resources;
        /// only TextId, the starting Value and the position differ.
        /// </summary>
        public static ModuleParameter GetWdTime2(this F_ParameterRecordDataTF_WD_Time wdTime2Parsed, IGsdmlParserData parserData)
        {
            var wdTime2 = wdTime2Parsed == null ? new F_ParameterRecordDataTF_WD_Time() : wdTime2Parsed;
            var moduleParameter = new ModuleParameter();
            moduleParameter.DefaultValue = wdTime2.DefaultValue;
            // Starts at 0 instead of the record's DefaultValue.
            moduleParameter.Value = 0;
            moduleParameter.ParseAllowedValues(parserData, string.Empty, wdTime2.AllowedValues);
            moduleParameter.Changeable = wdTime2.Changeable;

            moduleParameter.Visible = wdTime2.Visible;

            // Own settings
            moduleParameter.TextId = "F_ParameterRecordDataTF_WD_Time2";
            moduleParameter.Description = Resources.Msg_Dorroro_Gsdml_FParameters_WdTimeDescription;
            moduleParameter.Help = Resources.Msg_Dorroro_Gsdml_FParameters_WdTimeHelp;
            moduleParameter.DataType = ModuleParameterDataType.Integer16;
            // This field is at byte 8 with BitOffset 4, the only Integer16 in this class that also
            // has a bit offset.
            moduleParameter.ByteOffset = 8;
            moduleParameter.BitOffset = 4;

            // Requirement F_WD_Time2 visible must always be True
            moduleParameter.Visible = true;

            moduleParameter.Changeable = true;

            return moduleParameter;
        }
    }
}
