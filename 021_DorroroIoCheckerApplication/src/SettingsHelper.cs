/*
 * Static helpers for submodule I/O classification, data lengths and the hex text used in parameter
 * strings. The type codes are 1 for input, 2 for output, 3 for both and 0 for neither, as
 * GetModuleType returns them. The GetAllDataLength overloads add up byte lengths through
 * GetDataLength and GetDataTypeLength. They can add one extra byte per submodule and direction
 * when applicationLengthIncludesIOxS is set. The string helpers write bytes as "0x.." tokens, and
 * GetNameToParams and AppendBytesToParams pad the token count to a multiple of four.
 * GetNetworkName turns the machine name into a device name, with a fixed fallback.
 */
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.Domain.Utils;
using Velteza.Gsdml.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Dorroro.IoCheckerApplication
{
    public class SettingsHelper
    {
        /// <summary>
        /// A submodule without IoDataInfo counts as having no input; the same holds for IsOutput
        /// below.
        /// </summary>
        public static bool IsInput(Submodule submodule)
        {
            var input = 0;
            if (submodule.IoDataInfo != null)
            {
                input = submodule.IoDataInfo.Input.Count;
            }
            return input > 0;
        }

        public static bool IsOutput(Submodule submodule)
        {
            var output = 0;
            if (submodule.IoDataInfo != null)
            {
                output = submodule.IoDataInfo.Output.Count;
            }
            return output > 0;
        }

        public static bool IsIOData(int type, Submodule submodule)
        {
           return IsInputIOData(type, submodule) || IsOutputIOData(type, submodule);
        }

        /// <summary>
        /// True only for type 1; a submodule with neither inputs nor outputs is treated as input,
        /// so it still contributes to type 1 totals.
        /// </summary>
        public static bool IsInputIOData(int type, Submodule submodule)
        {
            return (IsInput(submodule) || (!IsInput(submodule) && !IsOutput(submodule))) && type ==1;
        }

        /// <summary>
        /// True only for type 2 and a submodule that actually has outputs.
        /// </summary>
        public static bool IsOutputIOData(int type, Submodule submodule)
        {
            return IsOutput(submodule) && type == 2;
        }

        public static bool IsInputOutput(Submodule submodule)
        {
            return IsInput(submodule) && IsOutput(submodule);
        }

        /// <summary>
        /// Combined I/O is tested first, so a submodule with both directions returns 3 rather than
        /// 1.
        /// </summary>
        public static int GetModuleType(Submodule submodule)
        {
            if (IsInputOutput(submodule)) return 3;
            if (IsInput(submodule)) return 1;
            if (IsOutput(submodule)) return 2;
            return 0;

        }

        /// <summary>
        /// Sums lengths for one direction across the modules' submodules, counting only those
        /// marked IsUsedForParametrization. Example with the flag set and type 1: a submodule with
        /// 2 input bytes and 1 output byte adds 2 + 1 + 1 = 4. With type 2 it adds 1 + 1 + 1 = 3.
        /// With type 2, an input-only submodule falls to the else branch and adds just 1.
        /// </summary>
        public static int GetAllDataLength(ICollection<IModule> modules, int type, bool applicationLengthIncludesIOxS = false)
        {
            var l = 0;
            foreach (var m in modules)
            {
                foreach (var sm in m.Submodules.Where(s => s.IsUsedForParametrization))
                {
                    // l3 is the extra byte for the counted direction, and l2 is the extra byte
                    // added for the other direction when the submodule has both directions, or
                    // when it is not counted at all; both are zero when the flag is false.
                    var l2 = applicationLengthIncludesIOxS ? 1 : 0;
                    var l3 = applicationLengthIncludesIOxS ? 1 : 0;
                    if (IsIOData(type, sm))
                    {
                        if (IsInputIOData(type,sm))
                        {
                            // The null check matters here because a submodule with no IoDataInfo
                            // still passes IsInputIOData; it then adds only l3.
                            l = l + (sm.IoDataInfo != null ? GetDataLength(sm.IoDataInfo.Input) : 0) + l3;
                            if (sm.IoDataInfo != null && sm.IoDataInfo.Input.Count !=0 && sm.IoDataInfo.Output.Count !=0)
                            {
                                l += l2;
                            }
                        }
                        if (IsOutputIOData(type,sm))
                        {
                            // Reaching this point means IsOutput was true, so IoDataInfo is not
                            // null.
                            if (sm.IoDataInfo.Input.Count != 0 && sm.IoDataInfo.Output.Count != 0)
                            {
                                l += l2;
                            }
                            l = l + GetDataLength(sm.IoDataInfo.Output) + l3;
                        }
                    } else
                    {
                        l += l2;
                    }
                        
                }
            }
            return l;
        }

        /// <summary>
        /// Same summation as the overload above, but over a flat submodule list and without the
        /// IsUsedForParametrization filter.
        /// </summary>
        public static int GetAllDataLength(ICollection<Submodule> submodules, int type, bool applicationLengthIncludesIOxS = false)
        {
            var l = 0;
            foreach (var sm in submodules)
            {
                var l2 = applicationLengthIncludesIOxS ? 1 : 0;
                var l3 = applicationLengthIncludesIOxS ? 1 : 0;
                if (IsIOData(type, sm))
                {
                    if (IsInputIOData(type, sm))
                    {
                        l = l + (sm.IoDataInfo != null ? GetDataLength(sm.IoDataInfo.Input) : 0) + l3;
                        if (sm.IoDataInfo != null && sm.IoDataInfo.Input.Count != 0 && sm.IoDataInfo.Output.Count != 0)
                        {
                            l += l2;
                        }
                    }
                    if (IsOutputIOData(type, sm))
                    {
                        if (sm.IoDataInfo.Input.Count != 0 && sm.IoDataInfo.Output.Count != 0)
                        {
                            l += l2;
                        }
                        l = l + GetDataLength(sm.IoDataInfo.Output) + l3;
                    }
                }
                else
                {
                    l += l2;
                }
            }
            return l;
        }

        /// <summary>
        /// Sums the byte length of each item; an empty sequence gives 0, and an unknown data type
        /// throws from GetDataTypeLength.
        /// </summary>
        public static int GetDataLength(IEnumerable<DataItem> dataItems)
        {
            var r = 0;
            foreach (var di in dataItems)
            {
                r += GetDataTypeLength(di.DataType, di.Length);
            }
            return r;
        }

        /// <summary>
        /// Byte length per data type, under the names of both versions of the type list (as
        /// Uint8 and GSDML's Unsigned8). Bit counts as a whole byte. ArrayOfBytes and OctetString
        /// use the given length, and any other type throws ArgumentException.
        /// </summary>
        public static int GetDataTypeLength(ModuleParameterDataType dataType, int octetStringLength)
        {
            var res = 0;
            switch (dataType)
            {
                case ModuleParameterDataType.Bit:
                    res = 1;
                    break;
                case ModuleParameterDataType.Char:
                case ModuleParameterDataType.Uint8:
                case ModuleParameterDataType.Integer8:
                case ModuleParameterDataType.Unsigned8:
                    res = 1;
                    break;
                case ModuleParameterDataType.Int16:
                case ModuleParameterDataType.Uint16:
                case ModuleParameterDataType.Integer16:
                case ModuleParameterDataType.Unsigned16:
                    res = 2;
                    break;
                case ModuleParameterDataType.Int32:
                case ModuleParameterDataType.Uint32:
                case ModuleParameterDataType.Integer32:
                case ModuleParameterDataType.Unsigned32:
                case ModuleParameterDataType.Float32:
                case ModuleParameterDataType.PBoolean:
                    res = 4;
                    break;
                case ModuleParameterDataType.V2:
                    res = 5;
                    break;
                case ModuleParameterDataType.Int64:
                case ModuleParameterDataType.Uint64:
                case ModuleParameterDataType.Integer64:
                case ModuleParameterDataType.Unsigned64:
                case ModuleParameterDataType.Float64:
                    res = 8;
                    break;
                case ModuleParameterDataType.ArrayOfBytes:
                case ModuleParameterDataType.OctetString:
                    res = octetStringLength;
                    break;
                default:
                    throw new ArgumentException("Unknown data type (" + dataType.ToString() + ")");
            }

            return res;
        }

        /// <summary>
        /// Concatenates "0xNN " per byte, e.g. {0x01, 0xAB} gives "0x01 0xAB ". An empty array
        /// gives an empty string.
        /// </summary>
        public static string GetByteArrayToParams(byte[] parameters)
        {
            var res = string.Empty;

            foreach (var element in parameters)
            {
                res = res + GetByteToHex(element, 2);
            }

            return res;
        }

        public static string GetIPToParams(string ip)
        {
            var res = " ";
            IPAddress address;
            if (IPAddress.TryParse(ip, out address))
            {
                foreach (byte byteIP in address.GetAddressBytes())
                {
                    res = res + GetByteToHex(byteIP, 2);
                }
            }
            return res; 
        }

        /// <summary>
        /// Writes each character as " 0x" plus its code in lower-case hex without padding, then
        /// adds " 0x00" until the token count is a multiple of four. For example, "abcde" has 5
        /// characters and gets 3 padding tokens, giving 8.
        /// </summary>
        public static string GetNameToParams(string name)
        {
            char[] chArray = name.ToCharArray();
            var number = chArray.Count();
            StringBuilder builder = new StringBuilder();

            foreach (char input in chArray)
            {
                builder.Append(" 0x" + ((short)input).ToString("x"));
            }

            while ((number & 3) != 0)
            {
                builder.Append(" 0x00");
                number++;
            }

            return builder.ToString();
        }

        /// <summary>
        /// Counts tokens by splitting on single spaces, so a leading, trailing or doubled space
        /// adds an empty token to the count, which changes how much padding is added.
        /// </summary>
        public static string AppendBytesToParams(string name)
        {
            var number = name.Split(' ').Count();
            StringBuilder builder = new StringBuilder();
            builder.Append(name);

            while ((number & 3) != 0)
            {
                builder.Append(" 0x00");
                number++;
            }

            return builder.ToString();
        }


        /// <summary>
        /// Formats the value as at least four hex digits and emits the first two pairs, so 300
        /// gives "012C" and then " 0x01 0x2C". A value above 0xFFFF has more digits, and only the
        /// first four are kept.
        /// </summary>
        public static string GetIntToParams(int count)
        {
            var ct = count.ToString("X4");
            return " 0x" + ct.Substring(0, 2) + " 0x" + ct.Substring(2, 2);
        }

        /// <summary>
        /// numbers sets the minimum digit count in upper-case hex, so (0x0A, 2) gives "0x0A " with
        /// a trailing space.
        /// </summary>
        public static string GetByteToHex(byte value, int numbers)
        {
            return "0x" + value.ToString("X" + numbers.ToString()) + " ";
        }

        /// <summary>
        /// Returns "iotest" when the machine name is empty or when the converter rejects it with a
        /// ValidationException; other exceptions propagate.
        /// </summary>
        public static string GetNetworkName()
        {
            var localName = "iotest";
            var machineName = string.IsNullOrEmpty(Environment.MachineName)
                ? localName
                : Environment.MachineName;
            try
            {
                return DeviceNameConverter.GetNetworkDeviceName(machineName);
            }
            catch (Exceptions.ValidationException)
            {
                return localName;
            }
        }
    }
}
