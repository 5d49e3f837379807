// Stand-in replacement of Lextm.SharpSnmpLib written for this project: parses messages from their bytes.
using System;
using System.Collections.Generic;
using System.IO;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Parses SNMP v1/v2c messages (Get, GetNext, Response) from BER bytes.
    /// </summary>
    public static class MessageFactory
    {
        /// <summary>
        /// Parses every message in buffer[index..index+length); the registry is only needed for v3, which is refused.
        /// </summary>
        public static IList<ISnmpMessage> ParseMessages(byte[] buffer, int index, int length, UserRegistry registry)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            if (registry == null)
            {
                throw new ArgumentNullException(nameof(registry));
            }

            if (index < 0 || length < 0 || index + length > buffer.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }

            var result = new List<ISnmpMessage>();
            int position = index;
            int end = index + length;
            while (position < end)
            {
                result.Add(ParseMessage(buffer, ref position, end));
            }

            return result;
        }

        private static ISnmpMessage ParseMessage(byte[] buffer, ref int position, int end)
        {
            byte tag;
            int messageEnd = Ber.ReadHeader(buffer, ref position, end, out tag);
            if (tag != (byte)SnmpType.Sequence)
            {
                throw new InvalidDataException("An SNMP message is a SEQUENCE.");
            }

            var version = (VersionCode)Expect<Integer32>(buffer, ref position, messageEnd).ToInt32();
            // Only v1 and v2c are read in this stub; SharpSnmpLib also parses v3 messages with the
            // registry.
            if (version != VersionCode.V1 && version != VersionCode.V2)
            {
                throw new InvalidDataException("Only SNMP v1 and v2c messages are supported.");
            }

            OctetString community = Expect<OctetString>(buffer, ref position, messageEnd);

            int pduEnd = Ber.ReadHeader(buffer, ref position, messageEnd, out tag);
            int requestId = Expect<Integer32>(buffer, ref position, pduEnd).ToInt32();
            int errorStatus = Expect<Integer32>(buffer, ref position, pduEnd).ToInt32();
            int errorIndex = Expect<Integer32>(buffer, ref position, pduEnd).ToInt32();

            int listEnd = Ber.ReadHeader(buffer, ref position, pduEnd, out _);
            var variables = new List<Variable>();
            while (position < listEnd)
            {
                int bindingEnd = Ber.ReadHeader(buffer, ref position, listEnd, out _);
                ObjectIdentifier id = Expect<ObjectIdentifier>(buffer, ref position, bindingEnd);
                ISnmpData data = Ber.ReadData(buffer, ref position, bindingEnd);
                variables.Add(new Variable(id, data));
                position = bindingEnd;
            }

            position = messageEnd;
            var pdu = new SnmpPdu((SnmpType)tag, requestId, errorStatus, errorIndex, variables);
            switch ((SnmpType)tag)
            {
                case SnmpType.GetRequestPdu:
                    return new GetRequestMessage(version, community, pdu);
                case SnmpType.GetNextRequestPdu:
                    return new GetNextRequestMessage(version, community, pdu);
                case SnmpType.ResponsePdu:
                    return new ResponseMessage(version, community, pdu);
                // Set, trap, inform and report PDUs are refused in this stub, though SharpSnmpLib
                // parses them.
                default:
                    throw new InvalidDataException(string.Format("Unsupported PDU type 0x{0:X2}.", tag));
            }
        }

        private static T Expect<T>(byte[] buffer, ref int position, int end) where T : class, ISnmpData
        {
            T value = Ber.ReadData(buffer, ref position, end) as T;
            if (value == null)
            {
                throw new InvalidDataException("Expected " + typeof(T).Name + ".");
            }

            return value;
        }
    }
}
