/*
 * Wraps a received SNMP message and exposes only the first variable binding of its PDU: the
 * binding itself, its value as raw bytes and its OID as dotted text.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Domain
{
    public class SnmpResponse : ISnmpResponse
    {
        public SnmpResponse(ISnmpMessage message)
        {
            Message = message;
        }

        public ISnmpMessage Message { get; private set; }

        public Variable Variable
        {
            get
            {
                // Every getter reads index 0 again from the message, and nothing here guards
                // against a PDU with no bindings.
                return Message.Scope.Pdu.Variables[0];
            }
        }

        public byte[] Data
        {
            get
            {

                return Message.Scope.Pdu.Variables[0].Data.ToBytes();
            }
        }

        public string Oid
        {
            get
            {

                return Message.Scope.Pdu.Variables[0].Id.ToString();
            }
        }
    }

}
