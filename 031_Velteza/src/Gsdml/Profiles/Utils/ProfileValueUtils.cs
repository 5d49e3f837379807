using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Velteza.Gsdml.Profiles.Utils
{
    /// <summary>
    /// Reads the value notations of a GSDML file.
    /// </summary>
    public static class ProfileValueUtils
    {
        /// <summary>
        /// A number written as "0x2A" (hex) or "42"; empty or unreadable text gives 0.
        /// </summary>
        public static uint ParseNumber(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }

            // Trimming before the prefix check lets " 0x10" still read as hex.
            text = text.Trim();
            uint value;
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // The digits after "0x" are read as hex. "0x" alone, a sign or a bad digit gives
                // 0.
                return uint.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            // Negative text and values above uint.MaxValue fail the parse and give 0.
            return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// A value list such as "1..3 5" gives 1, 2, 3, 5.
        /// </summary>
        public static HashSet<int> ParseValueList(string text)
        {
            var result = new HashSet<int>();
            foreach (var part in (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // "3" gives one bound, so high equals low. "5..3" adds nothing because the loop
                // never runs.
                var bounds = part.Split(new[] { ".." }, StringSplitOptions.None);
                var low = (int)ParseNumber(bounds[0]);
                var high = bounds.Length > 1 ? (int)ParseNumber(bounds[1]) : low;
                for (var i = low; i <= high; i++)
                {
                    result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// Lowest and highest value of an allowed-values text such as "0..255" or "-10..10 20".
        /// </summary>
        public static bool TryParseBounds(string text, out double lower, out double upper)
        {
            // Dots also split, so "0..255" gives "0" and "255". "-10..10 20" gives -10, 10 and 20,
            // so lower is -10 and upper is 20.
            var values = (text ?? string.Empty).Split(new[] { ' ', '.' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => ToDouble(p)).Where(p => p.HasValue).Select(p => p.Value).ToList();
            lower = values.Any() ? values.Min() : 0;
            upper = values.Any() ? values.Max() : 0;
            // False when no part reads as a number, with both bounds left at 0.
            return values.Any();
        }

        public static double? ToDouble(string text)
        {
            double value;
            if (text != null && text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // Hex goes through ParseNumber, so unreadable hex gives 0 rather than null.
                return ParseNumber(text);
            }
            // Null text fails the parse and gives null.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        /// <summary>
        /// Attribute value by local name, or null.
        /// </summary>
        public static string Attr(this XElement element, string name)
        {
            return element == null ? null : (string)element.Attribute(name);
        }

        /// <summary>
        /// Child elements by local name, whatever their XML namespace.
        /// </summary>
        public static IEnumerable<XElement> Children(this XElement element, string localName)
        {
            return element == null ? Enumerable.Empty<XElement>() : element.Elements().Where(p => p.Name.LocalName == localName);
        }

        public static XElement Child(this XElement element, string localName)
        {
            // A null element gives null, because Children then yields nothing.
            return element.Children(localName).FirstOrDefault();
        }

        public static IEnumerable<XElement> AllByName(this XElement element, string localName)
        {
            // Searches every depth below the element, not only its direct children.
            return element == null ? Enumerable.Empty<XElement>() : element.Descendants().Where(p => p.Name.LocalName == localName);
        }
    }
}
