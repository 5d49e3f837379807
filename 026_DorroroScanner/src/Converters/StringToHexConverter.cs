/*
 * Parses a hex string, with an optional lowercase "0x" prefix, into bytes, two characters per byte
 * with the high nibble first. Null or empty input gives an empty array. With an odd digit count,
 * the first digit alone forms the first byte. For example, "0xABC" gives 3 digits, rounded up to
 * 4, so 2 bytes: 'A' gives 0x0A, then "BC" gives 0xBC. Only the lowercase prefix is skipped, so
 * "0X…" throws at the 'X'.
 */
using System;

namespace Dorroro.Scanner.Converters
{
    public static class StringToHexConverter
    {
        public static byte[] ConvertToByteArray(string value)
        {
            byte[] bytes = null;

            if (string.IsNullOrEmpty(value))
            {
                bytes = new byte[0];
            }
            else
            {
                int stringLength = value.Length;
                int characterIndex = value.StartsWith("0x", StringComparison.Ordinal) ? 2 : 0; // Does the string define leading HEX indicator '0x'. Adjust starting index accordingly.               
                int numberChars = stringLength - characterIndex;

                bool addLeadingZero = false;
                if (numberChars % 2 != 0)
                {
                    addLeadingZero = true;
                    numberChars++;
                }

                bytes = new byte[numberChars / 2]; // Allocate byte array based on the length of the string.
                int bytesIndex = 0;

                if (addLeadingZero)
                {
                    bytes[bytesIndex++] = FromCharacterToByte(value[characterIndex], characterIndex);
                    characterIndex++;
                }

                // After the odd digit is consumed, an even number of characters remains, so i + 1
                // is always in range.
                for (int i = characterIndex; i < value.Length; i += 2)
                {
                    byte firstCharacter = FromCharacterToByte(value[i], i, 4);
                    byte secondCharacter = FromCharacterToByte(value[i + 1], i + 1);

                    // The first character is already shifted into the high nibble, so OR combines
                    // the pair: "BC" gives 0xB0 | 0x0C = 0xBC.
                    bytes[bytesIndex++] = (byte)(firstCharacter | secondCharacter);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Maps one hex character to its value 0 to 15, shifted left by shift. For example, 'c'
        /// (0x63) gives 0x63 + 10 - 0x61 = 12, which becomes 0xC0 with shift 4. Any other character
        /// throws InvalidOperationException, which names the character and its index.
        /// </summary>
        static byte FromCharacterToByte(char character, int index, int shift = 0)
        {
            byte value = (byte)character;
            
            if (((0x40 < value) && (0x47 > value)) || ((0x60 < value) && (0x67 > value)))
            {
                // Letters A-F or a-f
                if (0x40 == (0x40 & value))
                {
                    // Bit 0x20 separates lowercase from uppercase letters in the range that passed
                    // the check above.
                    if (0x20 == (0x20 & value))
                    {
                        value = (byte)((value + 10 - 0x61) << shift); // For a-f
                    }
                    else
                    {
                        value = (byte)((value + 10 - 0x41) << shift); // For A-F
                    }
                }
            }
            else if ((0x2F < value) && (0x3A > value))
            {
                // Numbers: 0-9
                value = (byte)((value - 0x30) << shift);
            }
            else
            {
                // Error... wrong character...
                throw new InvalidOperationException(string.Format("Character '{0}' at index '{1}' is not valid alphanumeric character.", character, index));
            }

            return value;
        }
    }
}
