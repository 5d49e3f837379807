using System.Globalization;

namespace Sinetplan.Domain.Common
{
    public static class NumberExtensions
    {
        /// <summary>
        /// At least four hex digits ("0x00FF" with the prefix), so ids can be searched by their
        /// hex form.
        /// </summary>
        public static string ConvertToHex4(this int value, bool withPrefix)
        {
            return (withPrefix ? "0x" : string.Empty) + value.ToString("X4", CultureInfo.InvariantCulture);
        }
    }
}
