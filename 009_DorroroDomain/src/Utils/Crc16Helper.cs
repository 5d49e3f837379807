/*
 * Computes a table-driven 16-bit CRC with the reflected polynomial 0xA001, start value 0 and no
 * final XOR; the constructor builds the 256-entry table that each ComputeChecksum call reuses.
 */
using System;
using System.Text;

namespace Dorroro.Domain.Utils
{
    public class Crc16Helper
    {
        const ushort polynomial = 0xA001;
        readonly ushort[] table = new ushort[256];

        public Crc16Helper()
        {
            ushort value;
            ushort temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    // Value starts at 0, so this tests the index's lowest remaining bit.
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }

        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc16 = 0;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The CRC's low byte XOR the input byte picks the table entry; empty input returns
                // 0.
                byte index = (byte)(crc16 ^ bytes[i]);
                crc16 = (ushort)((crc16 >> 8) ^ table[index]);
            }
            return crc16;
        }

        public string ComputeChecksumString(string bytes)
        {
            byte[] bytesArray = Encoding.UTF8.GetBytes(bytes);
            return ComputeChecksum(bytesArray).ToString("X4");
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            // Byte order follows the host's endianness, low byte first on little-endian machines.
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }
    }
}
