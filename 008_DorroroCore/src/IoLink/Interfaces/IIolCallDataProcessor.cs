/*
 * Declares processing of an IO-Link call read result against the configuration of one port.
 */
using PcapDotNet.Packets.PnioCm.IoLink;
using Dorroro.Domain;

namespace Dorroro.Core.IoLink.Interfaces
{
    interface IIolCallDataProcessor
    {
        void Process(IolCallRead data, PortConfiguration port);
    }
}
