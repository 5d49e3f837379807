/*
 * Builds the input and output data description of one module's submodule from the GSDML profile.
 * GetModuleIoData finds module items by ident and order number, picks the usable submodule items
 * or falls back to virtual ones, and hands them to GetIoDataEntries. That method reads each
 * submodule's input and output data items into an intermediate IoDataGsdml entry and adjusts sizes
 * across entries in ClearIoEntries. ConvertToIoData then flattens all entries into one IoData,
 * resolving descriptions through the language dictionary and naming generic channels by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Gsdml.Extensions;
using Dorroro.Gsdml.GsdmlParsers.Domain;
using Dorroro.Gsdml.Interfaces;
using Dorroro.IoModuleRanges;

namespace Dorroro.Gsdml.GsdmlParsers.Parsers
{
    public class GsdmlIoDataParser : GsdmlParserBase
    {
        #region Fields
        /// <summary>
        /// Read only for its device id, which decides whether just the first submodule item is
        /// kept.
        /// </summary>
        private IGsdmlDevice device;

        #endregion
        #region Constructors
        public GsdmlIoDataParser(IGsdmlParserData data, IGsdmlDevice device, RangeParser rangeParser)
            : base(data, rangeParser)
        {
            this.device = device;
        }        
        #endregion
        #region Methods

        public IoData GetModuleIoData(
            uint moduleIdentNumber,
            uint submoduleIdentNumber,
            string orderNumber,
            string virtualSubmoduleItemId)
        {
            // When no module item matches both numbers, an empty IoData is returned at the end of
            // the method.
            IList<ModuleItemT> moduleItems = Data.Profile.GetModuleItems(moduleIdentNumber, orderNumber);
            if (moduleItems.Any())
            {
                IList<SubmoduleItemBaseT> usableSubmoduleItems =
                    Data.Profile.GetUsableSubmoduleItems(moduleItems, submoduleIdentNumber, virtualSubmoduleItemId);

                // A null or empty result falls back to the virtual submodule items matching the
                // same identifiers.
                if (usableSubmoduleItems == null || !usableSubmoduleItems.Any())
                {
                    usableSubmoduleItems = moduleItems.GetVirtualSubmoduleItems(
                        submoduleIdentNumber,
                        virtualSubmoduleItemId);
                }

                if (device.DeviceIdUInt == 770u)
                {
                    // only the first submodule item is used for this device
                    usableSubmoduleItems = new List<SubmoduleItemBaseT>() { usableSubmoduleItems.FirstOrDefault() };
                }

                List<IoDataGsdml> ioDataEntries = GetIoDataEntries(usableSubmoduleItems);

                IoData ioData = ConvertToIoData(ioDataEntries);

                // Sizes are recounted from the flattened lists, replacing the values
                // ConvertToIoData copied from the last entry; e.g. entries with 3 and 2 inputs
                // give InputDataSize 5.
                ioData.InputDataSize = ioData.Input.Count;
                ioData.OutputDataSize = ioData.Output.Count;

                return ioData;
            }

            return new IoData();
        }


        private IoData ConvertToIoData(List<IoDataGsdml> inputs)
        {
            IoData data = new IoData();

            // Entries are appended in order into one IoData; a null entry ends the loop and
            // returns what was collected so far, and each entry overwrites the sizes, so only the
            // last one's remain.
            foreach (var input in inputs)
            {
                int dataItemIndex = 0;

                if (input == null)
                {
                    return data;
                }

                data.InputDataSize = input.InputDataSize;
                data.OutputDataSize = input.OutputDataSize;

                foreach (DataItemGsdml dataItemInput in input.Input)
                {
                    data.Input.Add(ConvertToDataItem(dataItemInput, dataItemIndex));
                    dataItemIndex++;
                }

                // The index restarts for outputs and for each entry, so two entries with two
                // generic input items each yield I-channel 0, 1, 0, 1.
                dataItemIndex = 0;

                foreach (DataItemGsdml dataItemOutput in input.Output){
                    data.Output.Add(ConvertToDataItem(dataItemOutput, dataItemIndex));
                    dataItemIndex++;
                }
            }

            return data;
        }


        private DataItem ConvertToDataItem(DataItemGsdml di, int dataItemIndex)
        {
            DataItem dataItem = new DataItem()
            {
                DataType = di.DataType
            };

            dataItem.Length = di.Length;
            dataItem.TextId = di.TextId;
            // The description is looked up with the original text id, before the renaming below
            // can change it.
            dataItem.Description = Data.LanguageDictionary.GetLanguageString(di.TextId);
            dataItem.UseAsBits = di.UseAsBits;

            foreach (var bitDataItemGsdml in di.BitDataItems)
            {
                BitDataItem bitDataItem = new BitDataItem()
                {
                    BitOffset = bitDataItemGsdml.BitOffset,
                    TextId = bitDataItemGsdml.TextId,
                    Description = Data.LanguageDictionary.GetLanguageString(bitDataItemGsdml.TextId)
                };

                dataItem.BitDataItems.Add(bitDataItem);
            }

            // Generic input or output items without bit items are named by position; e.g. the
            // third such input in an entry becomes I-channel 2.
            if (dataItem.TextId == "Inputs"  && (!dataItem.BitDataItems.Any()))
            {
                dataItem.TextId = "I-channel " + dataItemIndex;
            }

            if (dataItem.TextId == "Outputs" && (!dataItem.BitDataItems.Any()))
            {
                dataItem.TextId = "O-channel " + dataItemIndex;
            }

            return dataItem;
        }


        private List<IoDataGsdml> GetIoDataEntries(IList<SubmoduleItemBaseT> submoduleItems)
        {
            List<IoDataGsdml> ioDataEntries = new List<IoDataGsdml>();

            // Null or empty input yields an empty list, and ClearIoEntries then changes nothing.
            if (submoduleItems != null && submoduleItems.Any())
            {
                // Each submodule item becomes one entry, in the same order, with IOCS and IOPS
                // lengths fixed at 1.
                foreach (SubmoduleItemBaseTIOData submoduleItemIO in submoduleItems.Select(p => p.GetIoData()))
                {
                    IoDataGsdml io = new IoDataGsdml()
                    {
                        IOCS_Length = 1,
                        IOPS_Length = 1
                    };

                    IODataTDataItem[] inputItems = submoduleItemIO.GetInputIoData().GetDataItems();
                    IEnumerable<DataItemGsdml> dataItemInputs = GetDataItems(inputItems);
                    io.Input.AddRange(dataItemInputs);
                    IODataTDataItem[] outputsItems = submoduleItemIO.GetOutputIoData().GetDataItems();
                    IEnumerable<DataItemGsdml> dataItemOutput = GetDataItems(outputsItems);
                    io.Output.AddRange(dataItemOutput);
                    io.InputDataSize = io.Input.Count;
                    io.OutputDataSize = io.Output.Count;

                    ioDataEntries.Add(io);
                }
            }

            ClearIoEntries(ioDataEntries);

            return ioDataEntries;
        }
        /// <summary>
        /// Changes only one entry's InputDataSize or OutputDataSize and leaves the item lists as
        /// they are; it acts only with at least two entries and, per direction, only when every
        /// entry has at least one item of that direction.
        /// </summary>
        private static void ClearIoEntries(List<IoDataGsdml> ioDataEntries)
        {
            if (ioDataEntries.Count > 1)
            {
                // check for entries with empty arrays
                List<int> inputs = ioDataEntries.Select(i => i.Input.Count).ToList();
                List<int> outputs = ioDataEntries.Select(o => o.Output.Count).ToList();

                if (inputs.Any(i => i != 0))
                {
                    if (inputs.All(i => i != 0))
                    {
                        // When counts differ, the first entry with the largest count gets the
                        // smallest count as its size; e.g. input counts 4, 2, 4 set the first
                        // entry's InputDataSize to 2. Equal counts just reset the first entry's
                        // size to its own count.
                        if (inputs.Any(i => i != inputs.First()))
                        {
                            ioDataEntries.First(i => i.Input.Count == inputs.Max()).InputDataSize =
                                inputs.Min();
                        }
                        else
                        {
                            ioDataEntries.First().InputDataSize = ioDataEntries.First().Input.Count;
                        }
                    }
                }

                if (outputs.Any(o => o != 0))
                {
                    if (outputs.All(o => o != 0))
                    {
                        // Same rule for outputs: counts 1, 3 set the second entry's OutputDataSize
                        // to 1.
                        if (outputs.Any(i => i != outputs.First()))
                        {
                            ioDataEntries.First(i => i.Output.Count == outputs.Max()).OutputDataSize =
                                outputs.Min();
                        }
                        else
                        {
                            ioDataEntries.First().OutputDataSize = ioDataEntries.First().Output.Count;
                        }
                    }
                }
            }
        }
        private IEnumerable<DataItemGsdml> GetDataItems(IODataTDataItem[] items)
        {
            List<DataItemGsdml> dataItems = new List<DataItemGsdml>();

            foreach (IODataTDataItem item in items)
            {
                DataItemGsdml dataItem = new DataItemGsdml()
                {
                    DataType = item.DataType.ToString().ParseGsdmlDataType(),
                    TextId = item.TextId,
                    UseAsBits = item.UseAsBits,
                    Length = item.Length
                };

                // Bit items are copied without descriptions; those are resolved later in
                // ConvertToDataItem.
                dataItem.BitDataItems.AddRange(GetBitDataItems(item));

                dataItems.Add(dataItem);
            }

            return dataItems;
        }

        private static IEnumerable<BitDataItemGsdml> GetBitDataItems(IODataTDataItem dataItem)
        {
            List<BitDataItemGsdml> retval = new List<BitDataItemGsdml>();

            // Copies only the bit offset and text id of each bit item, in the order they are
            // returned.
            foreach (IODataTDataItemBitDataItem bitDataItem in dataItem.GetBitDataItems())
            {
                BitDataItemGsdml bitDataItemGsdml = new BitDataItemGsdml()
                {
                    BitOffset = bitDataItem.BitOffset,
                    TextId = bitDataItem.TextId
                };

                retval.Add(bitDataItemGsdml);
            }

            return retval;
        }
        #endregion
    }
}
