namespace Velteza.Network.Profinet.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velteza.Network.Communication.PacketCommunication.Domain;

    /// <summary>
    /// The byte layout that PNIO calls share: blocks, big-endian numbers, UUIDs and the NDR body
    /// that carries the blocks of a connect, control, release, read or write call.
    /// </summary>
    internal static class PnioBlocks
    {
        /// <summary>
        /// Block header (type, length after the length field, version 1.0) and content.
        /// </summary>
        internal static byte[] Block(ushort type, IEnumerable<byte> content)
        {
            var body = content.ToArray();
            return UShort(type).Concat(UShort((ushort)(body.Length + 2))).Concat(new byte[] { 1, 0 }).Concat(body).ToArray();
        }

        internal static byte[] UShort(ushort value) => new[] { (byte)(value >> 8), (byte)value };

        internal static byte[] Hex(string text) => Enumerable.Range(0, text.Length / 2).Select(i => Convert.ToByte(text.Substring(2 * i, 2), 16)).ToArray();

        /// <summary>
        /// The 16 bytes of a UUID as written in a block; zeros for none.
        /// </summary>
        internal static byte[] UuidBytes(Uuid uuid) => uuid == null ? new byte[16] : Hex(uuid.ToString().Replace("-", string.Empty));

        /// <summary>
        /// The blocks in an NDR body (arguments maximum, at least <paramref name="argumentsMaximum"/>,
        /// length, array maximum, offset, actual count), little endian.
        /// </summary>
        internal static byte[] NdrBody(byte[] blocks, uint argumentsMaximum)
        {
            var body = new byte[20 + blocks.Length];
            BitConverter.GetBytes(Math.Max((uint)blocks.Length, argumentsMaximum)).CopyTo(body, 0);
            BitConverter.GetBytes((uint)blocks.Length).CopyTo(body, 4);
            BitConverter.GetBytes(Math.Max((uint)blocks.Length, argumentsMaximum)).CopyTo(body, 8);
            BitConverter.GetBytes((uint)blocks.Length).CopyTo(body, 16);
            blocks.CopyTo(body, 20);
            return body;
        }
    }
}
