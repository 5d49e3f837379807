using System;
using System.Globalization;
using System.Xml.Linq;
using Dorroro.Gsdml.Extensions;

namespace Dorroro.Gsdml.Extensions
{
    /// <summary>
    /// Lenient parsing and XML helpers that return 0 or an empty string instead of throwing.
    /// </summary>
    public static class PublicExtensions
    {
        /// <summary>
        /// Parst einen hex ident string.
        /// </summary>
        /// <param name="moduleIdentString">The module ident.</param>
        /// <returns></returns>
        public static uint ParseModuleIdentNumber(this string moduleIdentString)
        {
            // Lower-casing here only serves the prefix check. The unlowered original is what gets
            // stripped and parsed, and hex parsing ignores case anyway. A null input throws.
            var s = moduleIdentString.ToLowerInvariant();

            if (s.StartsWith("0x"))
            {
                s = moduleIdentString.Strip0x();
            }

            var i = 0U;
            // An invalid or overflowing value leaves i at 0, so 0 cannot be told apart from a
            // failed parse.
            uint.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out i);
            return i;
        }


        /// <summary>
        /// Strips the hexidecimal prefix and convert int 
        /// </summary>
        /// <param name="hexString">string containing hexidecimal code</param>
        /// <returns>0 if hexString does not correspond to valid hex value otherwise int which corresponds to the hex string, example: 0xFF -&gt; 255</returns>
        public static int ParseHexToIntNumber(this string hexString)
        {
            if (string.IsNullOrEmpty(hexString)) return 0;

            var s = hexString;
            // Only lowercase "0x" is checked here, so "0XFF" keeps its prefix, fails to parse and
            // yields 0.
            if (s.StartsWith("0x"))
            {
                s = hexString.Strip0x();
            }

            var i = 0;
            // Hex above 7FFFFFFF parses as negative. Example: "FFFFFFFF" gives -1.
            int.TryParse(s, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out i);
            return i;
        }

        /// <summary>
        /// Gets element attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="elementKey">The element key.</param>
        /// <param name="elementKey2">The element key2.</param>
        /// <param name="attributeKey">The attribute key.</param>
        /// <returns></returns>
        public static string GetElementElementAttribute(this XElement element, XName elementKey, XName elementKey2, string attributeKey)
        {
            // Reads elementKey, then elementKey2, then the attribute. Any missing step yields an
            // empty string, never null.
            var value = string.Empty;
            if (element != null)
            {
                var xElement = element.Element(elementKey);
                if (xElement != null)
                {
                    value = xElement.GetElementAttribute(elementKey2, attributeKey);
                }
            }

            return value;
        }

        /// <summary>
        /// Gets element attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="elementKey">The element key.</param>
        /// <param name="attributeKey">The attribute key.</param>
        /// <returns></returns>
        public static string GetElementAttribute(this XElement element, XName elementKey, string attributeKey)
        {
            // A missing element or attribute yields an empty string, never null.
            var value = string.Empty;
            if (element != null)
            {
                var xElement = element.Element(elementKey);
                if (xElement != null)
                {
                    value = xElement.GetAttribute(attributeKey);
                }
            }

            return value;
        }

        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="attributeKey">The attribute key.</param>
        /// <returns></returns>
        public static string GetAttribute(this XElement element, XName attributeKey)
        {
            var value = string.Empty;
            if (element != null)
            {
                var xAttribute = element.Attribute(attributeKey);
                if (xAttribute != null)
                {
                    value = xAttribute.Value;
                }
            }

            return value;
        }
    }
}
