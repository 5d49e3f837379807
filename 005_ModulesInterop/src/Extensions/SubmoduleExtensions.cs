/*
 * Extension methods that pick a submodule's input data items, trimming them when the submodule is
 * marked with "QI" in its Id or in any input's TextId. The digital variant keeps only the leading
 * inputs that fall within a length derived from input and output sizes. The analog variant drops
 * every Unsigned8 input. Unmarked submodules get all their inputs unchanged.
 */
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using System.Collections.Generic;
using System.Linq;

namespace ModulesInterop.Extensions
{
    public static class SubmoduleExtensions
    {
        public static List<DataItem> GetDigitalInputsWithoutQI(this Submodule submodule)
        {
            var dataItems = new List<DataItem>();

            // The marker check runs on the Id first, so the input scan happens only when the Id
            // lacks "QI".
            if (submodule.Id.Contains("QI") || submodule.IoDataInfo.Input.Any(p => p.TextId.Contains("QI")))
            {
                int outputLength = 0;
                foreach (var item in submodule.IoDataInfo.Output)
                {
                    outputLength += InitConvertor.GetDataTypeLength(item.DataType, item.Length, false);
                }

                int inputLength = 0;
                foreach (DataItem item in submodule.IoDataInfo.Input.ToList())
                {
                    inputLength += InitConvertor.GetDataTypeLength(item.DataType, item.Length, false);
                }

                // Half of the input length left over after subtracting the output length; e.g.
                // inputs totalling 8 and outputs 2 give (8 - 2) / 2 = 3, with integer division
                // dropping any remainder.
                int length = (inputLength - outputLength) / 2;

                int dataLength = 0;
                foreach (DataItem inputItem in submodule.IoDataInfo.Input.ToList())
                {
                    // An item is kept when it starts before the limit, so one straddling the limit
                    // is kept whole; with items of length 2 and a limit of 3, those starting at 0
                    // and 2 are kept.
                    if (dataLength < length)
                        dataItems.Add(inputItem);

                    dataLength += InitConvertor.GetDataTypeLength(inputItem.DataType, inputItem.Length, false);
                }
            }
            else
                dataItems = submodule.IoDataInfo.Input.ToList();

            return dataItems;
        }

        public static List<DataItem> GetAnalogInputsWithoutQI(this Submodule submodule)
        {
            var dataItems = new List<DataItem>();

            if (submodule.Id.Contains("QI") || submodule.IoDataInfo.Input.Any(p => p.TextId.Contains("QI")))
            {
                foreach (DataItem analogInput in submodule.IoDataInfo.Input.ToList())
                {
                    // In marked submodules the analog values are taken to be every input not of
                    // type Unsigned8.
                    if (analogInput.DataType != ModuleParameterDataType.Unsigned8)
                        dataItems.Add(analogInput);
                }
            }
            else
                dataItems = submodule.IoDataInfo.Input.ToList();

            return dataItems;
        }
    }
}
