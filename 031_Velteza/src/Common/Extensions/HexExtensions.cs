using System.Globalization;

namespace Velteza.Common.Extensions
{
    /// <summary>
    /// Conversions between numbers and hex text such as "0x002A" (GSDML ident numbers, vendor and device IDs).
    /// </summary>
    public static class HexExtensions
    {
        /// <summary>
        /// Four hex digits, with a leading "0x" when <paramref name="withPrefix"/> is set.
        /// </summary>
        public static string ConvertToHex4(this ushort value, bool withPrefix)
        {
            return (withPrefix ? "0x" : string.Empty) + value.ToString("X4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Eight hex digits, with a leading "0x" when <paramref name="withPrefix"/> is set.
        /// </summary>
        public static string ConvertToHex8(this uint value, bool withPrefix)
        {
            return (withPrefix ? "0x" : string.Empty) + value.ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Eight hex digits of the value's 32 bits, with a leading "0x" when <paramref name="withPrefix"/> is set.
        /// </summary>
        public static string ConvertToHex8(this int value, bool withPrefix)
        {
            return unchecked((uint)value).ConvertToHex8(withPrefix);
        }

        /// <summary>
        /// Reads hex text with or without "0x"; text that is empty or not hex gives 0.
        /// </summary>
        public static uint ConvertHexToUInt(this string text)
        {
            uint value;
            return uint.TryParse(StripHexPrefix(text), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Reads hex text with or without "0x"; text that is empty, not hex or too large gives 0.
        /// </summary>
        public static ushort ConvertHexToUShort(this string text)
        {
            ushort value;
            return ushort.TryParse(StripHexPrefix(text), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value) ? value : (ushort)0;
        }

        /// <summary>
        /// Reads hex text with or without "0x" as the 32 bits of an int; text that is empty or not hex gives 0.
        /// </summary>
        public static int ConvertHexToInt(this string text)
        {
            return unchecked((int)text.ConvertHexToUInt());
        }

        /// <summary>
        /// True for the characters 0-9, a-f and A-F.
        /// </summary>
        public static bool IsHex(this char character)
        {
            return (character >= '0' && character <= '9')
                || (character >= 'a' && character <= 'f')
                || (character >= 'A' && character <= 'F');
        }

        private static string StripHexPrefix(string text)
        {
            if (text == null)
                return string.Empty;

            text = text.Trim();
            return text.StartsWith("0x") || text.StartsWith("0X") ? text.Substring(2) : text;
        }
    }
}
