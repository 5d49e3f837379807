using System.Linq;

namespace Dorroro.Domain.Utils
{
    public static class ByteArrayExtension
    {
        /// <summary>
        /// Read a byte array from given index up to given length.
        /// </summary>
        /// <param name="buffer">Byte Array containing source bytes.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="length">Length of bytes to be read.</param>
        /// <returns></returns>
        public static byte[] ReadBytes(this byte[] buffer, int startIndex, int length)
        {
            // Example: {1,2,3,4,5}.ReadBytes(1, 3) returns {2,3,4}.
            byte[] temp = new byte[length];
            int endIndex = startIndex + length - 1;

            int tempIndex = 0;

            for (int i = startIndex; i < endIndex; i++)
            {
                temp[tempIndex] = buffer[i];
                tempIndex++;
            }

            // The array returned is the one built here from Skip/Take, not the one filled above.
            temp = (buffer.Skip(startIndex).Take(length)).ToArray<byte>();

            return temp;
        }

        /// <summary>
        /// Reverses an array of bytes.
        /// </summary>
        /// <param name="array">Source array.</param>
        /// <returns></returns>
        public static byte[] GetReversed(this byte[] array)
        {
            // Returns a new array and leaves the source untouched; an empty array gives an empty
            // array.
            byte[] reversedArray = new byte[array.Length];
            int j = 0;

            for (int i = array.Length - 1; i >= 0; i--)
            {
                reversedArray[j] = array[i];
                j++;
            }

            return reversedArray;
        }

        /// <summary>
        /// bitOffset 0 is the least significant bit. Example: setting bit 3 of 0x00 gives 0x08.
        /// Offsets from 8 to 31 truncate to a zero mask and leave the byte unchanged.
        /// </summary>
        public static void SetBitData(this byte[] array, int byteOffset, int bitOffset, bool value)
        {
            if (value)
            {
                array[byteOffset] |= (byte)(1 << bitOffset);
            }
            else
            {
                array[byteOffset] &= (byte)~(1 << bitOffset);
            }
        }

        public static bool GetBitData(this byte[] array, int byteOffset, int bitOffset)
        {
            // Shifting the masked bit back to position 0 makes the result compare against 1.
            // Offsets from 8 to 31 always read false.
            return (((array[byteOffset] & (byte)(1 << bitOffset)) >> bitOffset) == 1);
        }

    }
}
