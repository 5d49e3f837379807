using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Velteza.Common.Extensions
{
    /// <summary>
    /// Text helpers: numbers, order numbers, GSDML file dates and file names.
    /// </summary>
    public static class StringExtensions
    {
        private static readonly Regex gsdmlDateRegex = new Regex(@"-(\d{8})(?:-(\d{6}))?(?:\.xml)?$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The decimal (or "0x" hex) text as an unsigned number; anything else gives 0.
        /// </summary>
        public static uint ToUInt(this string text)
        {
            uint value;
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return text.ConvertHexToUInt();

            return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// The decimal (or "0x" hex) text as a number; anything else gives 0.
        /// </summary>
        public static int ToInt(this string text)
        {
            int value;
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return text.ConvertHexToInt();

            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Compares an order number from a device description with a searched one, character by character.
        /// A '*' in <paramref name="gsdmlOrderNumber"/> matches any character; with <paramref name="compareOlderVersion"/>
        /// a '0' at the 14th position matches any firmware digit. With <paramref name="compareEmpty"/> an empty number matches all.
        /// </summary>
        public static bool CompareOrderNumbers(this string gsdmlOrderNumber, string searchedOrderNumber, bool compareOlderVersion = false, bool compareEmpty = true)
        {
            if (string.IsNullOrEmpty(gsdmlOrderNumber) || string.IsNullOrEmpty(searchedOrderNumber))
                return compareEmpty || string.Equals(gsdmlOrderNumber ?? string.Empty, searchedOrderNumber ?? string.Empty);

            if (gsdmlOrderNumber.Length != searchedOrderNumber.Length)
                return false;

            for (var i = 0; i < gsdmlOrderNumber.Length; i++)
            {
                if (gsdmlOrderNumber[i] == '*')
                    continue;

                if (i == 13 && gsdmlOrderNumber[i] == '0' && compareOlderVersion)
                    continue;

                if (gsdmlOrderNumber[i] != searchedOrderNumber[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Order-number filter for candidate lists: like <see cref="CompareOrderNumbers"/> with older firmware
        /// versions accepted, and empty numbers matching only when <paramref name="compareEmpty"/> is set.
        /// </summary>
        public static bool FilterOrderNumbers(this string gsdmlOrderNumber, string searchedOrderNumber, bool compareEmpty = false)
        {
            return gsdmlOrderNumber.CompareOrderNumbers(searchedOrderNumber, true, compareEmpty);
        }

        /// <summary>
        /// The date part of a GSDML file name ("yyyyMMdd" or "yyyyMMdd-HHmmss" before ".xml"); empty when it has none.
        /// </summary>
        public static string GetGsdmlDateString(this string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return string.Empty;

            var match = gsdmlDateRegex.Match(Path.GetFileName(filePath));
            if (!match.Success)
                return string.Empty;

            return match.Groups[2].Success ? match.Groups[1].Value + "-" + match.Groups[2].Value : match.Groups[1].Value;
        }

        /// <summary>
        /// The date of a GSDML date text ("yyyyMMdd" or "yyyyMMdd-HHmmss"); <see cref="DateTime.MinValue"/> when it is not one.
        /// </summary>
        public static DateTime GetGsdmlDate(this string gsdmlDate)
        {
            DateTime date;
            if (!string.IsNullOrEmpty(gsdmlDate)
                && DateTime.TryParseExact(gsdmlDate.Trim(), new[] { "yyyyMMdd-HHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;

            return DateTime.MinValue;
        }

        /// <summary>
        /// The text with every character that a file name may not hold replaced by <paramref name="replaceChar"/>.
        /// </summary>
        public static string ReplaceInvalidFileNameChars(this string text, char replaceChar)
        {
            return Replace(text, Path.GetInvalidFileNameChars(), replaceChar);
        }

        /// <summary>
        /// The text with every character that a folder name may not hold replaced by <paramref name="replaceChar"/>.
        /// </summary>
        public static string ReplaceInvalidDirNameChars(this string text, char replaceChar)
        {
            return Replace(text, Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray(), replaceChar);
        }

        private static string Replace(string text, char[] invalid, char replaceChar)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var characters = text.ToCharArray();
            for (var i = 0; i < characters.Length; i++)
            {
                if (Array.IndexOf(invalid, characters[i]) >= 0)
                    characters[i] = replaceChar;
            }

            return new string(characters);
        }
    }
}
