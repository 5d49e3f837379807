using System;

namespace Velteza.Common.Extensions
{
    /// <summary>
    /// Parts of byte arrays.
    /// </summary>
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// A copy of <paramref name="count"/> bytes from <paramref name="offset"/> on.
        /// </summary>
        public static byte[] GetBytes(this byte[] bytes, int offset, int count)
        {
            var part = new byte[count];
            Array.Copy(bytes, offset, part, 0, count);
            return part;
        }
    }
}
