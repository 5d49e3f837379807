using System;

namespace Dorroro.Utilities.Converters
{
	public static class StringToHexConverter
	{
		/// <summary>
		/// Parses hex digits into bytes. Only a lowercase "0x" prefix is skipped. Empty or null
		/// input gives an empty array.
		/// </summary>
		public static byte[] ConvertToByteArray(string value)
		{
			byte[] array = null;
			bool flag = string.IsNullOrEmpty(value);
			if (flag)
			{
				array = new byte[0];
			}
			else
			{
				int num = value.Length;
				int num2 = value.StartsWith("0x", StringComparison.Ordinal) ? 2 : 0;
				int num3 = num - num2;
				bool flag2 = false;
				// An odd digit count adds an implied leading zero, so "ABC" gives {0x0A, 0xBC} and
				// "0x1F" gives {0x1F}.
				bool flag3 = num3 % 2 != 0;
				if (flag3)
				{
					flag2 = true;
					num3++;
				}
				array = new byte[num3 / 2];
				int num4 = 0;
				if (flag2)
				{
					byte b = StringToHexConverter.FromCharacterToByte(value[num2], num2, 0);
					num2++;
					array[num4++] = b;
				}
				for (int i = num2; i < value.Length; i += 2)
				{
					// The first digit of a pair is shifted into the high nibble and ORed with the
					// low nibble.
					byte b2 = StringToHexConverter.FromCharacterToByte(value[i], i, 4);
					byte b3 = StringToHexConverter.FromCharacterToByte(value[i + 1], i + 1, 0);
					array[num4++] = (byte)((int)b2 | (int)b3);
				}
			}
			return array;
		}

		private static byte FromCharacterToByte(char character, int index, int shift = 0)
		{
			byte b = (byte)character;
			// Letters A-F and a-f map to 10-15.
			bool flag = (64 < b && 71 > b) || (96 < b && 103 > b);
			if (flag)
			{
				bool flag2 = 64 == (64 & b);
				if (flag2)
				{
					bool flag3 = 32 == (32 & b);
					if (flag3)
					{
						b = (byte)((int)(b + 10 - 97) << shift);
					}
					else
					{
						b = (byte)((int)(b + 10 - 65) << shift);
					}
				}
			}
			else
			{
				bool flag4 = 47 < b && 58 > b;
				if (flag4)
				{
					b = (byte)((int)(b - 48) << shift);
				}
				else
				{
					throw new ArgumentException(string.Format("Character '{0}' at index '{1}' is not valid alphanumeric character.", character, index), "character");
				}
			}
			return b;
		}
	}
}
