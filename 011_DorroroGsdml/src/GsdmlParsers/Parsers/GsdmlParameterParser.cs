/*
 * Builds the configuration records for one submodule from the device profile in the shared parser
 * data. Each parameter record becomes a ConfigurationRecord with a looked-up name, its constant
 * data bytes and parsed parameters. A record whose index and submodule ident number match an
 * earlier one is merged into that earlier entry. After the regular records, an F-parameter record
 * with a nonzero index is attached as FRecord. Names, groups and descriptions come from the
 * language dictionary, and value ranges come from the range parser.
 */
namespace Dorroro.Gsdml.GsdmlParsers.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Extensions;
    using Domain;
    using IoModuleRanges;
    using Properties;
    using Utilities.SerializableCollections;

    /// <summary>
    /// Parser for gsdml submodule parameters.
    /// </summary>
    public class GsdmlParameterParser : GsdmlParserBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GsdmlParameterParser" /> class.
        /// </summary>
        /// <param name="data">other data from gsdml file.</param>
        /// <param name="rangeParser">parser for parsing ranges.</param>
        public GsdmlParameterParser(IGsdmlParserData data, RangeParser rangeParser)
        : base(data, rangeParser)
        {
        }

        /// <summary>
        /// Gets all available parameters for the given submodule.
        /// </summary>
        /// <param name="moduleIdentNumber">module ident number from device item.</param>
        /// <param name="submoduleIdentNumber">submodule ident number(physical)</param>
        /// <param name="orderNumber">order number from device item.</param>
        /// <param name="virtualSubmoduleItemId">id of the virtual submodule item</param>
        /// <returns>module parameter record object</returns>
        public ModuleConfigurationRecords GetParameterRecords(
            uint moduleIdentNumber,
            uint submoduleIdentNumber,
            string orderNumber,
            string virtualSubmoduleItemId)
        {
            // Collects the output and is also searched while looping, so later records can merge
            // into entries added earlier.
            var result = new ModuleConfigurationRecords();

            var parameterRecords = this.Data.Profile.GetParameters(
                moduleIdentNumber,
                submoduleIdentNumber,
                orderNumber, virtualSubmoduleItemId);

            foreach (var parameterRecord in parameterRecords)
            {
                var record = new ConfigurationRecord();

                record.SubmoduleIdentNumber = submoduleIdentNumber;
                // The profile holds Index as text; it is converted here so that records can be
                // compared by number.
                record.Index = parameterRecord.Index.ParseInt();
                record.Length = (int)parameterRecord.Length;
                record.TransferSequence = parameterRecord.TransferSequence;

                var languageKey = parameterRecord.Name.TextId;

                record.Name = this.Data.LanguageDictionary.GetLanguageString(languageKey);
                // Only constant record data is placed in these bytes; parameter values are carried
                // separately in Parameters.
                record.Data = this.GetParameterRecordDataBytes(parameterRecord);
             
                // Every record in this call gets the same submoduleIdentNumber, so a match here
                // depends only on Index. The search is linear over the records collected so far.
                var existingRecord = result.Records.FirstOrDefault(p => p.Index == record.Index && p.SubmoduleIdentNumber == record.SubmoduleIdentNumber);
             
                if (existingRecord != null)
                {
                    var recordDataToAdd = record.Data.ToList();
                    // The first two bytes of the later record are dropped before its data is
                    // appended. For example, 10 existing bytes and a 6-byte record give 4 appended
                    // bytes and 14 in total. A record shorter than two bytes makes RemoveRange
                    // throw.
                    recordDataToAdd.RemoveRange(0, 2);
                  
                    // The shift is taken before the concatenation below, so it uses the length of
                    // the existing data before any bytes are added.
                    var byteShift = existingRecord.Data.Length - 2;
                    existingRecord.Data = existingRecord.Data.Concat(recordDataToAdd.ToArray()).ToArray();

                    // After a merge, Length follows the combined data rather than the Length
                    // declared in the profile.
                    existingRecord.Length = existingRecord.Data.Length;
                   
                    // These offsets are relative to the start of the new record. With a shift of
                    // 8, offset 2 becomes 10, which is where the new record's byte 2 lands in the
                    // combined data.
                    var parameters = GetModuleParameters(parameterRecord).ToList();
                    foreach (var parameter in parameters)
                    {
                        // Offsets move by the merged record's length before appending, minus 2.
                        // Example: merged length 10 gives a shift of 8.
                        parameter.ByteOffset += byteShift;
                    }

                    existingRecord.Parameters.AddRange(parameters);
                }
                else
                {
                    // The first record with a given index keeps its parameter offsets unchanged.
                    var parameters = this.GetModuleParameters(parameterRecord);
                    record.Parameters.AddRange(parameters);
                }
                
                // A merged record already has an entry with the same index and submodule, so it is not
                // listed twice.
                if (existingRecord == null)
                {
                    result.Records.Add(record);
                }
            }

            // Runs after all regular records are built and writes its result into result.FRecord.
            this.GetFModuleParameters(moduleIdentNumber, submoduleIdentNumber, orderNumber, virtualSubmoduleItemId, result);

            return result;
        }

        /// <summary>
        /// Delegates to the shared data, resolving the allowed-values text against the given value
        /// item target.
        /// </summary>
        public SerializableDictionary<string, string> GetModuleParameterAllowedValues(string valueItemTargetId, string allowedValuesText)
        {
            return this.Data.GetAllowedValues(valueItemTargetId, allowedValuesText);
        }

        private void GetFModuleParameters(uint moduleIdentNumber, uint submoduleIdentNumber, string orderNumber, string virtualSubmoduleItemId, ModuleConfigurationRecords records)
        {
            F_ParameterRecordDataT parameterRecord = this.Data.Profile.GetFParameters(
                moduleIdentNumber,
                submoduleIdentNumber,
                orderNumber,
                virtualSubmoduleItemId);
            
            // When the profile has no F-parameter record, or its index is 0, FRecord is left as it
            // was.
            if (parameterRecord != null && parameterRecord.Index != 0)
            {
                var fRecord = new FConfigurationRecord();

                fRecord.Index = parameterRecord.Index;
                fRecord.Name = Resources.Msg_Dorroro_Gsdml_FParameters_Name;

                fRecord.ChangeableWithBump = parameterRecord.ChangeableWithBump;
                fRecord.FCrcSeed = parameterRecord.F_CRC_Seed.GetFCrcSeed(this.Data);
                fRecord.FCrcLength = parameterRecord.F_CRC_Length.GetFCrcLength(this.Data);
                fRecord.FSil = parameterRecord.F_SIL.GetSilParameter(this.Data);
                fRecord.FCheckiPar = parameterRecord.F_Check_iPar.GetFCheckiParParameter(this.Data);
                fRecord.FParVersion = parameterRecord.F_Par_Version.GetFParVersion(this.Data);
                fRecord.FBlockId = parameterRecord.F_Block_ID.GetFBlockIdParameter(this.Data);
                fRecord.FPassivation = parameterRecord.F_Passivation.GetPassivationParameter(this.Data);
                fRecord.FSourceAdd = parameterRecord.F_Source_Add.GetFSourceAdd(this.Data);
                fRecord.FDestAdd = parameterRecord.F_Dest_Add.GetFDestAddr(this.Data);
                fRecord.FWdTime = parameterRecord.F_WD_Time.GetWdTime(this.Data);

                // Stays 0 unless the second watchdog time is present, in which case it becomes 2.
                var extraBytes = 0;

                if (parameterRecord.F_WD_Time_2 != null)
                {
                    var value = parameterRecord.F_WD_Time_2.GetWdTime2(this.Data);
                    extraBytes = 2;
                    fRecord.FWdTime2 = value;
                }

                // The values passed to the CRC parsers grow by extraBytes, so they are 10 and 14
                // instead of 8 and 12 when F_WD_Time_2 exists.
                fRecord.FiParCrc = parameterRecord.F_iPar_CRC.GetFiParCrc(this.Data, 8 + extraBytes);
                fRecord.FParCrc = parameterRecord.F_Par_CRC.GetFParCrc(this.Data, 12 + extraBytes);
                fRecord.FParamDescCrc = parameterRecord.F_ParamDescCRC;
                fRecord.FSupportedParameters = parameterRecord.F_SupportedParameters;
                fRecord.TransferSequence = parameterRecord.TransferSequence;

                // Any FRecord already set on the records object is replaced.
                records.FRecord = fRecord;
            }
        }

        private IEnumerable<ModuleParameter> GetModuleParameters(ParameterRecordDataT record)
        {
            var result = new List<ModuleParameter>();

            // Only data-reference items become parameters, and they keep the order of
            // record.Items; constant items are handled by GetParameterRecordDataBytes.
            foreach (RecordDataRefT recordData in record.Items.Where(p => p is RecordDataRefT).Cast<RecordDataRefT>())
            {
                var parameter = this.ParseModuleParameter(recordData);

                result.Add(parameter);
            }

            // Menus only label existing parameters. References with no matching Id are ignored,
            // and a parameter listed in several menus takes the name of the last one.
            var menuItems = record.GetMenuList();

            foreach (var menuItem in menuItems)
            {
                foreach (var item in menuItem.Items)
                {
                    if (item is ParameterRefT)
                    {
                        var parameterRef = item as ParameterRefT;

                        // Matches by Id against the parameter target; the first parameter with
                        // that Id is used.
                        var parameter = result.FirstOrDefault(p => p.Id.Equals(parameterRef.ParameterTarget));

                        if (parameter != null)
                        {
                            parameter.Group = this.Data.LanguageDictionary.GetLanguageString(menuItem.Name.TextId);
                        }
                    }
                }
            }

            return result;
        }

        private ModuleParameter ParseModuleParameter(RecordDataRefT recordData)
        {
            var result = new ModuleParameter();
            
            var valueItemTarget = recordData.GetValueItemTarget();
            var allowedValuesText = recordData.GetAllowedValues();

            result.ParseAllowedValues(this.Data, valueItemTarget, allowedValuesText);
            result.Id = recordData.ID;
            // The limited set starts out equal to the full allowed values.
            result.LimitedAllowedValues = result.AllowedValues;
            // Bit length, offsets, length and text id are read through the ValueItemReferenceT
            // view of the record data.
            result.BitLength = ((ValueItemReferenceT)recordData).BitLength.ParseInt();
            result.BitOffset = ((ValueItemReferenceT)recordData).BitOffset;
            result.ByteOffset = (int)((ValueItemReferenceT)recordData).ByteOffset;
            // The profile's data type enum is turned into text and mapped onto the module's own
            // data type enum.
            result.DataType = recordData.DataType.ToString().ParseGsdmlDataType();
            
            // How the default value is read depends on the type: Float32 is parsed as a float,
            // VisibleString is kept as text, and every other type is parsed as a long.
            if (result.DataType == ModuleParameterDataType.Float32)
            {
                result.DefaultValue = recordData.DefaultValue.ParseFloat();
            }
            else if (result.DataType == ModuleParameterDataType.VisibleString)
            {
                result.DataType = ModuleParameterDataType.VisibleString;
                result.DefaultValue = recordData.DefaultValue;

                // For strings, the declared length becomes the upper bound. If its text does not
                // parse as a double, UpperValueBound is left unchanged.
                if (double.TryParse(((ValueItemReferenceT)recordData).Length.ToString(), out var length))
                {
                    result.UpperValueBound = length;
                }   
            }
            else
            {
                result.DefaultValue = recordData.DefaultValue.ParseLong();
            }

            result.ValueItemTarget = valueItemTarget;
            result.Changeable = recordData.Changeable;
            result.Visible = recordData.Visible;
            result.TextId = ((ValueItemReferenceT)recordData).TextId;
            result.Description = this.Data.LanguageDictionary.GetLanguageString(result.TextId);
            // The current value begins at the default.
            result.Value = result.DefaultValue;
            result.Help = this.Data.ParameterValues.GetValueItem(valueItemTarget).Help;
            // The value item target is preferred as the key. For example, an empty target with Id
            // "P1" looks up ranges under "P1".
            var rangeKey = !string.IsNullOrEmpty(valueItemTarget) ? valueItemTarget : result.Id;
            if (rangeKey != null && this.Data.RangeParser.RangeAssignments.ContainsKey(rangeKey))
            {
                // The assignments for this key are wrapped in a new dictionary owned by this
                // parameter.
                result.Ranges = new SerializableDictionary<int, Range>(this.Data.RangeParser.GetRangeAssignments()[rangeKey]);
            }

            return result;
        }

        private byte[] GetParameterRecordDataBytes(ParameterRecordDataT parameterRecord)
        {
            // The buffer is zero-filled and sized from the declared Length. Constant items are
            // written at their byte offsets, and a later item overwrites an earlier one where they
            // overlap. An item that extends past Length makes CopyTo throw.
            var bytes = new byte[parameterRecord.Length];
            
            foreach (RecordDataConstT itemRef in parameterRecord.Items.Where(p => p is RecordDataConstT).Cast<RecordDataConstT>())
            {
                var startIndex = (long)itemRef.ByteOffset;
                var dataBytes = itemRef.Data.ParseByteArray();
                dataBytes.CopyTo(bytes, startIndex);
            }

            return bytes;
        }

        /// <summary>
        /// Reads bounds from the space-separated tokens that contain "..", using the first and last
        /// part of each token as invariant-culture doubles. For "0..0 1..10", the first token sets
        /// both bounds to 0 and the loop goes on; the second sets 1 and 10 and stops. If every
        /// range is zero, the bounds from the last one remain.
        /// </summary>
        private void SetParameterBounds(string allowedValuesText, ModuleParameter parameter)
        {
            foreach (var range in allowedValuesText.Split(' ').Where(a => a.Contains("..")))
            {
                // Empty parts are removed, so "..5" yields only "5", and both bounds then become
                // 5.
                var valueStrings = range.Split(new string[] { ".." }, StringSplitOptions.RemoveEmptyEntries);

                var lowerValue = double.Parse(valueStrings[0], CultureInfo.InvariantCulture);
                var upperValue  = double.Parse(valueStrings[valueStrings.Length - 1], CultureInfo.InvariantCulture);

                parameter.LowerValueBound = lowerValue;
                parameter.UpperValueBound = upperValue;

                if (Math.Abs(lowerValue) > 0 || Math.Abs(upperValue) > 0)
                {
                    break; // we got a valid parameter range. If the first range was not empty, we do not consider the second one.
                }
            }
        }
    }
}
