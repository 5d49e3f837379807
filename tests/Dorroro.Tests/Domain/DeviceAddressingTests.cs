using Dorroro.Domain;
using Dorroro.Domain.Factories;
using Dorroro.Domain.Utils;
using Xunit;

namespace Dorroro.Tests.Domain
{
    public class DeviceAddressingTests
    {
        [Fact]
        public void OnlyDevicesReachedWithoutARouterAreDcpEditable()
        {
            var local = new Device { ChassisId = "00-1B-1B-00-00-01" };
            var routed = new Device { ChassisId = "00-1b-1b-00-00-02", RoutingGatewayMac = "00-1b-1b-00-00-99" };
            // The gateway MAC is the device's own MAC in colon and lowercase notation. Such a
            // device still counts as not routed, so the comparison ignores separator and case.
            local.RoutingGatewayMac = "00:1b:1b:00:00:01";

            Assert.True(local.IsDcpEditable);
            // A device with no gateway MAC is editable.
            Assert.True(new Device().IsDcpEditable);
            Assert.False(routed.IsDcpEditable);
        }

        [Fact]
        public void ScannedDevicesAreOnlineAndShowTheirOriginalName()
        {
            var factory = new ScannerTopologyFactory();
            var device = (Device)factory.CreateDevice();
            // The name is stored in network form. ReadableNameOfStation must turn it back into
            // "PLC_1".
            device.NameOfStation = DeviceNameConverter.GetNetworkDeviceName("PLC_1");

            Assert.True(device.IsOnline);
            Assert.True(((PnInterface)factory.CreateInterface()).IsOnline);
            // Only devices from ScannerTopologyFactory are online; one built directly is not.
            Assert.False(new Device().IsOnline);
            Assert.Equal("PLC_1", device.ReadableNameOfStation);
        }

        [Fact]
        public void RecordsAddressTheAccessPointOrTheModulesFirstSubmodule()
        {
            var device = new Device { DeviceID = 0x0312 };
            var module = new Module { ModuleIndex = 4, Api = 0x3A00 };

            // Without an ImRecordConfiguration the slot depends on DeviceID (0x0312 gives 1,
            // 0x0301 gives 0) and the subslot is 1. A configuration overrides both.
            Assert.Equal(1, device.GetSlotIndex());
            Assert.Equal(0, new Device { DeviceID = 0x0301 }.GetSlotIndex());
            Assert.Equal(1, device.GetSubslotIndex());
            device.ImRecordConfiguration = new ImRecordConfiguration { SlotNumber = 2, SubslotNumber = 0x8000 };
            Assert.Equal(2, device.GetSlotIndex());
            Assert.Equal(0x8000, device.GetSubslotIndex());

            Assert.Equal(0x3A00u, module.GetApi());
            Assert.Equal(4, module.GetSlotIndex());
            // A module without submodules answers subslot 1. Once it has one, the first
            // submodule's number is used.
            Assert.Equal(1, module.GetSubslotIndex());
            module.Submodules.Add(new Submodule { SubslotNumber = 3 });
            Assert.Equal(3, module.GetSubslotIndex());
        }
    }
}
