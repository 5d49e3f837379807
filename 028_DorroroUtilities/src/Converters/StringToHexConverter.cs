/*
 * Parses hexadecimal text, optionally prefixed with a lowercase "0x", into a byte array with the
 * most significant byte first. ConvertToByteArray pairs characters into bytes, and
 * FromCharacterToByte turns each character into its nibble value shifted into place. An odd digit
 * count gets an implied leading zero. A null or empty input gives an empty array, and any non-hex
 * character throws ArgumentException.
 */
using System;

namespace Dorroro.Utilities.Converters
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
				// Only the exact lowercase prefix "0x" is skipped; "0X" reaches
				// FromCharacterToByte and throws on 'X'.
				int characterIndex = value.StartsWith("0x", StringComparison.Ordinal) ? 2 : 0;
				int digitCount = stringLength - characterIndex;
				bool addLeadingZero = false;
				// Example: "0xABC" has 3 digits, so 2 bytes are allocated; 'A' alone becomes 0x0A
				// and "BC" becomes 0xBC.
				if (digitCount % 2 != 0)
				{
					addLeadingZero = true;
					digitCount++;
				}
				bytes = new byte[digitCount / 2];
				int bytesIndex = 0;
				if (addLeadingZero)
				{
					byte leadingByte = StringToHexConverter.FromCharacterToByte(value[characterIndex], characterIndex, 0);
					characterIndex++;
					bytes[bytesIndex++] = leadingByte;
				}
				for (int i = characterIndex; i < value.Length; i += 2)
				{
					byte highNibble = StringToHexConverter.FromCharacterToByte(value[i], i, 4);
					byte lowNibble = StringToHexConverter.FromCharacterToByte(value[i + 1], i + 1, 0);
					bytes[bytesIndex++] = (byte)(highNibble | lowNibble);
				}
			}
			return bytes;
		}

		private static byte FromCharacterToByte(char character, int index, int shift = 0)
		{
			byte value = (byte)character;
			// Accepts 'A'-'F' (65-70) and 'a'-'f' (97-102); bit 32 then separates lowercase from
			// uppercase.
			if ((64 < value && 71 > value) || (96 < value && 103 > value))
			{
				if (64 == (64 & value))
				{
					if (32 == (32 & value))
					{
						value = (byte)((value + 10 - 97) << shift);
					}
					else
					{
						value = (byte)((value + 10 - 65) << shift);
					}
				}
			}
			else
			{
				if (47 < value && 58 > value)
				{
					// Digits '0'-'9' map to 0-9; a shift of 4 puts the value in the high nibble.
					value = (byte)((value - 48) << shift);
				}
				else
				{
					throw new ArgumentException(string.Format("Character '{0}' at index '{1}' is not valid alphanumeric character.", character, index), "character");
				}
			}
			return value;
		}
	}
}
