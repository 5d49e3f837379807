using System;
using System.Globalization;

namespace Velteza.Common.Extensions
{
    /// <summary>
    /// Conversions of numbers to bytes, text and time spans.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// The two bytes of <paramref name="value"/>, low byte first when <paramref name="littleEndian"/> is set, else high byte first.
        /// </summary>
        public static byte[] ToBytes(this ushort value, bool littleEndian)
        {
            var bytes = new[] { (byte)(value >> 8), (byte)value };
            if (littleEndian)
                Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// The four bytes of <paramref name="value"/>, low byte first when <paramref name="littleEndian"/> is set, else high byte first.
        /// </summary>
        public static byte[] ToBytes(this uint value, bool littleEndian)
        {
            var bytes = new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
            if (littleEndian)
                Array.Reverse(bytes);

            return bytes;
        }

        /// <summary>
        /// A duration in milliseconds as text: "[d.]hh:mm:ss.fff".
        /// </summary>
        public static string GetTimeLapse(this uint milliseconds)
        {
            var span = TimeSpan.FromMilliseconds(milliseconds);
            var text = span.ToString(@"hh\:mm\:ss\.fff", CultureInfo.InvariantCulture);
            return span.Days > 0 ? span.Days.ToString(CultureInfo.InvariantCulture) + "." + text : text;
        }
    }
}
