/*
 * Turns SNMP responses into flat SnmpSingleEntry records. DecodeEntries takes the first variable
 * of each response. DecodeEntry looks up the request OID prefix in the OID table. When that prefix
 * is found, it builds a symbolic name and formats the value using the entry's interpretation hint;
 * otherwise it falls back to the library's ToString. Every entry also gets its encoded bytes as
 * spaced hex.
 */
using System.Collections.Generic;
using System.Linq;
using Dorroro.Domain.Utils;
using Dorroro.Scanner.DataStructures;
using Dorroro.Utilities.SerializableCollections;
using System;
using System.Net;
using System.Text;
using Lextm.SharpSnmpLib;

namespace Dorroro.Scanner.Snmp
{
    public class SnmpDecoder
    {
        private readonly OidList oidTable;

        public SnmpDecoder(OidList oidTable)
        {
            this.oidTable = oidTable;
        }

        public List<SnmpSingleEntry> DecodeEntries(List<SnmpResponseTableEntry> responses)
        {
            var result = new List<SnmpSingleEntry>();

            foreach (var response in responses)
            {
                // Only the first variable in the PDU is decoded and any others are ignored. The
                // output has one entry per response, in input order.
                var responseEntry = DecodeEntry(response.ResponseMessage.Scope.Pdu.Variables.First(), response.OidPrefix);
                result.Add(responseEntry);
            }

            return result;
        }

        private SnmpSingleEntry DecodeEntry(Variable variable, string requestOid)
        {
            var entry = new SnmpSingleEntry();

            entry.Oid = variable.Id.ToString();
            entry.Type = variable.Data.TypeCode.ToString();
            var oidEntry = oidTable.GetEntryByOid(requestOid);
            if (oidEntry != null)
            {
                var oidName = oidEntry.Name + variable.Id.ToString().Substring(oidEntry.Oid.Length);
                entry.OidName = oidName;
                entry.Content = FormatContent(variable.Data, oidEntry.InterpretationHint);
            }
            else
            {
                entry.Content = variable.Data.ToString();
            }
            // ToBytes gives the encoded form, including its header bytes, which is why the length
            // checks below allow two extra bytes.
            entry.ContentBytes = ReplaceNonPrintableCharacters(variable.Data.ToBytes());
            return entry;
        }

        /// <summary>
        /// Formats the given bytes as hexadecimal values, each followed by a space
        /// </summary>
        /// <param name="bytes">bytes to format</param>
        /// <returns>hexadecimal representation of the bytes</returns>
        private string ReplaceNonPrintableCharacters(byte[] bytes)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < bytes.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte and each is followed by a space, e.g.
                // {0x0A, 0xFF} becomes "0A FF ".
                sb.Append(bytes[i].ToString("X2") + " ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts the content bytes from the given entry to a readable string
        /// </summary>
        /// <param name="input">entry variable</param>
        /// <param name="type">type of entry variable</param>
        /// <returns>content as string</returns>
        private string FormatContent(ISnmpData input, SnmpEntryType type)
        {
            var content = string.Empty;
            var bytes = input.ToBytes();
            switch (type)
            {
                case SnmpEntryType.Default:
                    content = input.ToString();
                    break;
                case SnmpEntryType.IPAddress:
                    // Six bytes means two header bytes plus four address octets. Any other length
                    // falls back to ToString.
                    if (bytes.Length != 6) content = input.ToString();
                    else
                    {
                        var ipAddress = new byte[4];
                        // Skips the two header bytes, e.g. xx xx C0 A8 00 01 becomes 192.168.0.1.
                        Array.Copy(bytes, 2, ipAddress, 0, 4);
                        content = new IPAddress(ipAddress).ToString();
                    }
                    break;
                case SnmpEntryType.MacAddress:
                    if (bytes.Length != 8) content = input.ToString();
                    else
                    {
                        var macAddress = new byte[6];
                        // Eight bytes means two header bytes plus a six-byte MAC, which is
                        // rendered as spaced hex.
                        Array.Copy(input.ToBytes(), 2, macAddress, 0, 6);
                        content = ReplaceNonPrintableCharacters(macAddress);
                    }
                    break;
                case SnmpEntryType.AdminStatus:
                    if (bytes.Length != 3) content = input.ToString();
                    else
                    {
                        // Renders the third byte as an 8-digit binary string, e.g. 0x05 becomes
                        // "00000101".
                        content = Convert.ToString(bytes[2], 2).PadLeft(8, '0');
                    }
                    break;
                default:
                    content = bytes.ToString();
                    break;
            }
            return content;
        }
    }
}
