using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dorroro.Gsdml.Extensions
{
    /// <summary>
    /// Parsing helpers for strings read from device description files. Some return 0 or false on
    /// null or empty input, others throw, so check which one a caller relies on.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Konvertiert einen String der ByteArray enthält in ein ByteArray
        /// </summary>
        /// <param name="input">String mit kommaseparierten ByteArray Werten: AB,45,DD</param>
        /// <returns>ByteArray</returns>
        public static byte[] ParseByteArray(this string input)
        {
            var li = new List<byte>();

            // Every comma-separated entry must be a hex byte. An empty entry, as in "AB,,DD" or a
            // trailing comma, makes byte.Parse throw. Surrounding spaces are also rejected.
            // Example: "0xAB,45" gives { 0xAB, 0x45 }.
            foreach (var inputValue in input.Split(','))
            {
                byte b = 0;
                b = byte.Parse(inputValue.Strip0x(), NumberStyles.AllowHexSpecifier);

                li.Add(b);
            }

            return li.ToArray();
        }

        public static int ParseInt(this string input)
        {
            int erg = 0;
            // Null or empty gives 0. Any other non-number, or a value outside the Int32 range,
            // throws.
            if (!String.IsNullOrEmpty(input))
            {
                erg = Int32.Parse(input);
            }
            return erg;
        }

        public static uint ParseUint(this string input)
        {
            uint erg = 0;
            if (!String.IsNullOrEmpty(input))
            {
                erg = uint.Parse(input);
            }
            return erg;
        }

        public static bool ParseBool(this string input)
        {
            var erg = false;
            if (!String.IsNullOrEmpty(input))
            {
                // bool.Parse accepts only "true" or "false", in any case. GSDML-style "1" or "0"
                // throws.
                erg = bool.Parse(input);
            }
            return erg;
        }

        public static string Strip0x(this string input)
        {
            string s = input;

            // Only a leading "0x" or "0X" is removed. A null input throws here.
            if (input.StartsWith("0x") || input.StartsWith("0X"))
            {
                s = input.Substring(2);
            }

            return s;
        }

        public static ModuleParameterDataType ParseGsdmlDataType(this string input)
        {
            ModuleParameterDataType dataType = ModuleParameterDataType.Unknown;
            // On failure TryParse sets dataType to the default enum value, Bit (0), so Unknown is
            // assigned again. Numeric strings such as "5" also parse, even when they are not defined
            // names.
            if (!Enum.TryParse(input, out dataType))
            {
                dataType = ModuleParameterDataType.Unknown;
            }

            return dataType;
        }

        public static long ParseLong(this string input)
        {
            // Unlike ParseInt, null or empty input throws here.
            return long.Parse(input);
        }

        public static float ParseFloat(this string input)
        {
            // Invariant culture is used so "1.5" parses the same regardless of the machine locale.
            return float.Parse(input, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Konvertiert Zahlen in das Hex-Format
        /// </summary>
        /// <param name="number">Zahl</param>
        /// <param name="digits">Anzahl der relevanten Stellen</param>
        /// <returns>Zahl im 0x000 Format</returns>
        public static string ConvertToHexString(this uint number, int digits)
        {
            // Example: 255 with digits 4 gives "0x00FF". Wider values are never truncated.
            string format = "X" + digits;
            return "0x" + number.ToString(format);
        }

        /// <summary>
        /// Konvertiert Zahlen in das Hex-Format
        /// </summary>
        /// <param name="number">Zahl</param>
        /// <param name="digits">Anzahl der relevanten Stellen</param>
        /// <returns>Zahl im 0x000 Format</returns>
        public static string ConvertToHexString(this int number, int digits)
        {
            // Negative numbers print in two's complement. Example: -1 with digits 2 gives
            // "0xFFFFFFFF".
            string format = "X" + digits;
            return "0x" + number.ToString(format);
        }
    }
}
