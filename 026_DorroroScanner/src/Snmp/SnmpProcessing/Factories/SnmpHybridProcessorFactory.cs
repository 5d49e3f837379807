/*
 * Builds the processor chain for one scan. A MainSnmpProcessor heads the chain and only forwards.
 * Each following link claims the responses whose OID it recognises, and a response that no link
 * claims falls through to VoidSnmpProcessor at the end. All links share the one ISnmpScanData
 * passed in, so tables filled while handling one response can be read while handling another.
 */
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Snmp.SnmpProcessing.Processors;

namespace Dorroro.Scanner.Snmp.SnmpProcessing.Factories
{
    public class SnmpHybridProcessorFactory
    {
        public ISnmpMessageProcessor Create(ISnmpScanData snmpScanData)
        {
            // Order matters: the first link whose IsValid accepts a response handles it.
            // WirelessDetailsProcessor is the only link that forwards after handling, so a
            // configured wireless OID that also matches a later processor still reaches that
            // processor.
            var mainProcessor = new MainSnmpProcessor();

            //last one is VoidSnmpProcessor

            mainProcessor.RegisterNext(new WirelessDetailsProcessor(snmpScanData)).
                RegisterNext(new LldpPortIdSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpPortDescSnmpProcessor(snmpScanData)).
                RegisterNext(new IfDescSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpRemChassisIdSubtypeSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpRemChassisIdSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpRemPortIdSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpRemPortNosSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpLocPortNosSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpLocPortMauTypeSnmpProcessor(snmpScanData)).
                RegisterNext(new IfOperStatusSnmpProcessor(snmpScanData)).
                RegisterNext(new IfPhysAddressSnmpProcessor(snmpScanData)).
                RegisterNext(new LldpLpdValSnmpProcessor(snmpScanData)).
                RegisterNext(new SysDescrSnmpProcessor(snmpScanData)).
                RegisterNext(new IpAdEntIfIndexSnmpProcessor(snmpScanData)).
                RegisterNext(new IpAdEntNetMaskSnmpProcessor(snmpScanData)).
                RegisterNext(new Dot11DesiredSSIDSnmpProcessor(snmpScanData)).
                RegisterNext(new IpForwardingSnmpProcessor(snmpScanData))
                .RegisterNext(new SnMspsWlanCurrentConnectionMacAddressSnmpProcessor(snmpScanData))
                .RegisterNext(new VoidSnmpProcessor()); // This should always be the last one.


            // The head is returned, not the last link, so callers enter the chain at its start.
            return mainProcessor;
        }
    }
}
