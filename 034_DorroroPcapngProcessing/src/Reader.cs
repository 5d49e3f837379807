using System;
using System.Collections.Generic;
using System.IO;

namespace Dorroro.PcapngProcessing
{
    /// <summary>
    /// Reads the blocks of a pcapng file in file order. The interfaces are numbered per section, and
    /// a packet of a nanosecond interface is read as a <see cref="NanosecondPacketBlock"/>.
    /// </summary>
    public class Reader
    {
        private const uint SectionHeaderType = 0x0A0D0D0A;
        private const uint ByteOrderMagic = 0x1A2B3C4D;

        private readonly FileStream stream;

        public Reader(string path)
        {
            stream = File.OpenRead(path);
        }

        /// <summary>
        /// All blocks of the file, read anew on each enumeration. A file that is not pcapng throws
        /// InvalidDataException.
        /// </summary>
        public IEnumerable<BlockBase> AllBlocks
        {
            get
            {
                // Each enumeration rewinds the one shared stream, so two enumerations running at
                // once disturb each other.
                stream.Position = 0;
                var bigEndian = false;
                var interfaces = new List<InterfaceDescriptionBlock>();
                var header = new byte[8];
                while (stream.Read(header, 0, 8) == 8)
                {
                    // The section header type reads the same in both byte orders, so it can be
                    // found before the section's order is known.
                    var blockType = BlockReader.ReadUInt32(header, 0, false);
                    if (blockType == SectionHeaderType)
                    {
                        var magic = new byte[4];
                        stream.Read(magic, 0, 4);
                        // Bytes 4D 3C 2B 1A read little-endian give the magic, meaning a
                        // little-endian section; any other bytes mean big-endian.
                        bigEndian = BlockReader.ReadUInt32(magic, 0, false) != ByteOrderMagic;
                        // Steps back so the magic stays the first field of the block body.
                        stream.Position -= 4;
                        // Interface ids restart at 0 in each section.
                        interfaces.Clear();
                    }
                    else if (stream.Position == 8)
                    {
                        throw new InvalidDataException("Not a pcapng file.");
                    }

                    // The length counts the 8-byte header and the 4-byte trailing length, hence 12
                    // at least. A length of 32 leaves a 20-byte body.
                    var totalLength = (int)BlockReader.ReadUInt32(header, 4, bigEndian);
                    if (totalLength < 12)
                    {
                        throw new InvalidDataException("Broken block at " + (stream.Position - 8) + ".");
                    }

                    var body = new byte[totalLength - 12];
                    if (stream.Read(body, 0, body.Length) != body.Length)
                    {
                        // A truncated last block ends the enumeration without an error.
                        yield break;
                    }

                    stream.Position += 4;
                    // Read again in the section's byte order; the first read was little-endian.
                    blockType = BlockReader.ReadUInt32(header, 0, bigEndian);
                    yield return CreateBlock(blockType, body, bigEndian, interfaces);
                }
            }
        }

        public void CloseFile()
        {
            stream.Dispose();
        }

        private static BlockBase CreateBlock(uint blockType, byte[] body, bool bigEndian, List<InterfaceDescriptionBlock> interfaces)
        {
            switch (blockType)
            {
                case InterfaceDescriptionBlock.Type:
                    var interfaceDescription = new InterfaceDescriptionBlock(body, bigEndian);
                    interfaces.Add(interfaceDescription);
                    return interfaceDescription;
                case EnhancedPacketBlock.Type:
                    var interfaceId = (int)BlockReader.ReadUInt32(body, 0, bigEndian);
                    // An interface id not yet described in this section gives a plain
                    // EnhancedPacketBlock.
                    return interfaceId < interfaces.Count && interfaces[interfaceId].IsNanosecondResolution
                        ? (BlockBase)new NanosecondPacketBlock(body, bigEndian)
                        : new EnhancedPacketBlock(body, bigEndian);
                default:
                    return new BlockBase(blockType, body);
            }
        }
    }

    internal static class BlockReader
    {
        public static ushort ReadUInt16(byte[] data, int offset, bool bigEndian)
        {
            // BitConverter follows the host's byte order, so this branch reads little-endian only
            // on a little-endian host.
            return bigEndian ? (ushort)((data[offset] << 8) | data[offset + 1]) : BitConverter.ToUInt16(data, offset);
        }

        public static uint ReadUInt32(byte[] data, int offset, bool bigEndian)
        {
            return bigEndian
                ? ((uint)data[offset] << 24) | ((uint)data[offset + 1] << 16) | ((uint)data[offset + 2] << 8) | data[offset + 3]
                : BitConverter.ToUInt32(data, offset);
        }
    }
}
