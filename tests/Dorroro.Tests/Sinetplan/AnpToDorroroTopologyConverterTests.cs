using System.Linq;
using System.Runtime.Serialization;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain;
using Sinetplan.Domain.Network;
using Sinetplan.Domain.TopologyConverters;
using Xunit;

namespace Dorroro.Tests.Sinetplan
{
    public class AnpToDorroroTopologyConverterTests
    {
        private static AnpDevice CreateDevice(int id, string name, string ip, int interfaceId, params PortType[] portTypes)
        {
            var device = new AnpDevice { Id = id, Name = name, Type = "SCALANCE", OrderNumber = "6GK5 000-0AA00-0AA0" };
            device.GraphInfo.X = 10 * id;
            device.GraphInfo.Y = 5;
            var anpInterface = new AnpInterface { Id = interfaceId, Name = name, IpAddress = ip, SubnetMask = "255.255.255.0" };
            for (var i = 0; i < portTypes.Length; i++)
            {
                // PortIds 4, 5, ... show that ports are numbered from 1 within their interface.
                anpInterface.Ports.Add(new AnpPort { Id = 100 * id + i, PortId = 4 + i, Name = $"P{i + 1}", Type = portTypes[i] });
            }

            device.Interfaces.Add(anpInterface);
            return device;
        }

        /// <summary>
        /// The project, network and topology constructors register WPF collection synchronization
        /// and weak events, which Mono lacks; the objects are set up through their properties.
        /// </summary>
        private static T Create<T>()
        {
            return (T)FormatterServices.GetUninitializedObject(typeof(T));
        }

        private static AnpTopology CreateTopology()
        {
            var topology = Create<AnpTopology>();
            topology.Devices = new SerializableCollection<IAnpDevice>();
            topology.Connections = new SerializableCollection<IAnpConnection>();
            topology.Topology = new Topology { IsStep7 = true };
            return topology;
        }

        private static AnpProject CreateProject(out AnpDevice plc, out AnpDevice scalance)
        {
            var project = Create<AnpProject>();
            project.Network = Create<AnpNetwork>();
            project.Network.Topology = CreateTopology();
            plc = CreateDevice(1, "plc1", "192.168.0.10", 11, PortType.RJ45);
            scalance = CreateDevice(2, "switch1", "192.168.0.20", 21, PortType.RJ45, PortType.POF);
            project.Network.AddDevice(plc);
            project.Network.AddDevice(scalance);
            project.Network.AddConnection(new AnpConnection(plc, plc.Ports.First(), scalance, scalance.Ports.Last()) { Id = 1 });
            return project;
        }

        [Fact]
        public void PlannedNetworkBecomesTopologyWithLinkedPorts()
        {
            var project = CreateProject(out var plc, out var scalance);

            var topology = AnpToDorroroTopologyConverter.ConvertToDorroroTopology(project);

            Assert.True(topology.IsStep7);
            Assert.Equal(2, topology.DeviceCollection.Count);
            var device = plc.Device;
            Assert.Contains(device, topology.DeviceCollection);
            Assert.Single(topology.Connections);
            Assert.Equal("plc1", device.DeviceName);
            Assert.Equal("192.168.0.10", device.IpAddress);
            Assert.Equal("1", device.ChassisId);
            Assert.Equal(10d, device.X);

            var plcPort = plc.Ports.Single().Port;
            var switchPorts = scalance.Ports.Select(p => p.Port).ToList();
            Assert.Equal("port-001", plcPort.PortID);
            Assert.Equal(new[] { "port-001", "port-002" }, switchPorts.Select(p => p.PortID));
            Assert.Equal(MauTypeState.Mau100BaseTXFD, plcPort.MauType);
            Assert.Equal(MauTypeState.Mau100BaseFXFD, switchPorts[1].MauType);
            Assert.Equal("11", plcPort.MAC);

            Assert.Equal(PortState.Up, plcPort.OperStatus);
            Assert.Equal("switch1", plcPort.RemoteNameOfStation);
            Assert.Equal("port-002", plcPort.RemotePortID);
            Assert.Equal("plc1", switchPorts[1].RemoteNameOfStation);
            Assert.Equal("port-001", switchPorts[1].RemotePortID);
            Assert.Single(plcPort.RemotePoints);
            Assert.Empty(switchPorts[0].RemotePoints);
        }

        [Fact]
        public void RenamingAndRemovingUpdateTheLinkedPorts()
        {
            var project = CreateProject(out var plc, out var scalance);
            AnpToDorroroTopologyConverter.ConvertToDorroroTopology(project);
            var connection = project.Network.Topology.Connections.Single();

            AnpToDorroroTopologyConverter.ChangeInterfaceName("plc2", plc.Interfaces.Single());
            Assert.Equal("plc2", scalance.Ports.Last().Port.RemoteNameOfStation);
            Assert.Equal("plc2", plc.Ports.Single().Port.NameOfStation);

            AnpToDorroroTopologyConverter.RemoveNeighbor(connection);
            var plcPort = plc.Ports.Single();
            Assert.Null(plcPort.RemotePort);
            Assert.Equal(0, plcPort.ConnectionId);
            Assert.Equal(PortState.Down, plcPort.Port.OperStatus);
            Assert.Empty(plcPort.Port.RemotePoints);
        }

        [Fact]
        public void ClonedConnectionKeepsItsDevicesAndPorts()
        {
            var plc = CreateDevice(1, "plc1", "192.168.0.10", 11, PortType.RJ45);
            var scalance = CreateDevice(2, "switch1", "192.168.0.20", 21, PortType.RJ45);
            var connection = new AnpConnection(plc, plc.Ports.Single(), scalance, scalance.Ports.Single()) { Id = 2 };

            var copy = connection.Clone();

            Assert.Equal(2, copy.Id);
            Assert.Same(plc, copy.SourceDevice);
            Assert.Same(plc.Ports.Single(), copy.SourcePort);
            Assert.Same(scalance, copy.DestinationDevice);
            Assert.Same(scalance.Ports.Single(), copy.DestinationPort);
        }

        [Fact]
        public void LoadedConnectionsArePairedByTheirPortsConnectionId()
        {
            var topology = CreateTopology();
            var plc = CreateDevice(1, "plc1", "192.168.0.10", 11, PortType.RJ45);
            var scalance = CreateDevice(2, "switch1", "192.168.0.20", 21, PortType.RJ45, PortType.RJ45);
            plc.Ports.Single().ConnectionId = 7;
            scalance.Ports.Last().ConnectionId = 7;
            scalance.Ports.First().ConnectionId = 8;
            topology.AddDevices(new[] { plc, scalance });
            var paired = new AnpConnection { Id = 7 };
            var single = new AnpConnection { Id = 8 };
            topology.Connections.Add(paired);
            topology.Connections.Add(single);

            topology.LoadConnections();

            Assert.Same(plc, paired.SourceDevice);
            Assert.Same(scalance.Ports.Last(), paired.DestinationPort);
            Assert.Same(plc.Ports.Single(), scalance.Ports.Last().RemotePort);
            Assert.Null(single.SourcePort);
        }
    }
}
