/*
 * Ends a processor chain without doing anything. It ignores every message, Next returns itself,
 * and RegisterNext discards its argument and returns itself, so chaining further processors onto
 * it has no effect.
 */
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Processors
{
    public class VoidSnmpProcessor : ISnmpMessageProcessor
    {
        public ISnmpMessageProcessor Next => this;

        public void Process(IScannerDevice device, ISnmpResponse message)
        {
        }

        public ISnmpMessageProcessor RegisterNext(ISnmpMessageProcessor processor)
        {
            return this;
        }
    }
}
