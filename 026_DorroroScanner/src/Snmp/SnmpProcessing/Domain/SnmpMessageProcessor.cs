/*
 * Base link of a chain of responsibility for SNMP responses: a subclass decides with IsValid
 * whether a response is its own, and Process either handles it through ProcessMessage or passes it
 * unchanged to the next registered link. All links built on one ISnmpScanData share its tables.
 */
using Lextm.SharpSnmpLib.Messaging;
using Dorroro.Scanner.Snmp.OidLists;
using Velteza.Scanner.Domain.Interfaces;
using Lextm.SharpSnmpLib;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Domain
{
    public abstract class SnmpMessageProcessor : ISnmpMessageProcessor
    {
        public ISnmpScanData SnmpScanData { get; private set; }

        public ISnmpMessageProcessor Next { get; private set; }

        public SnmpMessageProcessor(ISnmpScanData snmpScanData)
        {
            SnmpScanData = snmpScanData;
        }
        /// <summary>
        /// Returns the added link rather than this, so chained calls append links one after
        /// another.
        /// </summary>
        public ISnmpMessageProcessor RegisterNext(ISnmpMessageProcessor next)
        {
            Next = next;
            return next;
        }
        public void Process(IScannerDevice device, ISnmpResponse message)
        {
            if (!IsValid(message))
            {
                // A link that rejects a response needs a successor, so RegisterNext must have been
                // called on it before Process.
                Next.Process(device, message);
                return;
            }
            ProcessMessage(device, message);
        }
        public abstract bool IsValid(ISnmpResponse message);
        public abstract void ProcessMessage(IScannerDevice device, ISnmpResponse message);
    }
}
