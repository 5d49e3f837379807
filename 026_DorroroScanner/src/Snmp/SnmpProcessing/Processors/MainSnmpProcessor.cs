/*
 * Heads the processor chain without handling anything itself: each response goes straight to Next,
 * so RegisterNext must be called before Process.
 */
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class MainSnmpProcessor : ISnmpMessageProcessor
    {
        public ISnmpMessageProcessor Next { get; private set; }

        public void Process(IScannerDevice device, ISnmpResponse message)
        {
            Next.Process(device, message);
        }
        public ISnmpMessageProcessor RegisterNext(ISnmpMessageProcessor next)
        {
            Next = next;
            return next;
        }
    }
}
