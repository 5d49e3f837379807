using System.Linq;
using Dorroro.Common.CommunicationManager;
using Dorroro.Domain;
using Xunit;

namespace Dorroro.Tests.CommunicationManager
{
    /// <summary>
    /// The PD records (PD real data, PD port FO data) read through CommunicationManager, filled into
    /// the device's ports by its PD readers (helpers and stand-in network of CommunicationManagerTests).
    /// </summary>
    public partial class CommunicationManagerTests
    {
        [Fact]
        public void ReadingPdDataGivesThePortsWithTheirNeighboursAndPowerBudget()
        {
            var device = CreateDevice(CmDeviceMac, "192.168.0.5");

            var finished = Run(1, t => manager.GetDevicePdRealDataRecord(t, device)).Finished.Single();

            Assert.Equal(Operation.PdRealData, finished.OperationType);
            Assert.Equal("io-cm", device.DeviceName);
            Assert.Equal(new[] { "port-001", "port-002" }, device.PortList.Select(p => p.PortID).OrderBy(p => p));
            var linked = device.PortList.Single(p => p.PortID == "port-002");
            Assert.Equal(PortState.Up, linked.OperStatus);
            Assert.Equal("io-plain", linked.RemoteNameOfStation);
            Assert.Equal("port-002.io-plain", linked.RemotePortID);

            // The MAU type and interface index of the fibre-optic port, as the scanner's SNMP gives them.
            linked.MauType = MauTypeState.Mau100BaseFXFD;
            linked.PortIfIndex = 2;
            var foData = Run(1, t => manager.GetDevicePdPortFoDataRealRecord(t, device)).Finished.Single();
            Assert.Equal(Operation.ReadPdPortFoData, foData.OperationType);
            Assert.Equal(12.5, linked.PowerBudget);
        }
    }
}
