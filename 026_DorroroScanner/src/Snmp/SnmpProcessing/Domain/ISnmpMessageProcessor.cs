/*
 * Chains SNMP message processors: each registers a next one and processes a device's SNMP
 * response.
 */
namespace Dorroro.Scanner.Snmp.SnmpProcessing.Domain {
    using Velteza.Scanner.Domain.Interfaces;

    public interface ISnmpMessageProcessor {
        ISnmpMessageProcessor Next { get; }
        ISnmpMessageProcessor RegisterNext(ISnmpMessageProcessor processor);
        void Process(IScannerDevice device, ISnmpResponse message);
    }
}
