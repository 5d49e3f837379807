using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using PcapDotNet.Core;
using Velteza.Network.Communication.Domain.NetworkCommunication;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Configuration;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core
{
    /// <summary>
    /// Lists the packet devices of the network core as adapters; selecting one makes the network
    /// core and the scanner send on it.
    /// </summary>
    public class NetworkAdaptersManager : INetworkAdaptersManager
    {
        private readonly INetworkCoreManager networkCoreManager;
        private List<INetworkAdapter> availableAdapters;
        private INetworkAdapter selectedAdapter;

        public NetworkAdaptersManager(INetworkCoreManager networkCoreManager)
        {
            this.networkCoreManager = networkCoreManager;
            RefreshAdaptersList();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<INetworkAdapter> AvailableAdapters => availableAdapters;

        public bool IsAdapterSelected => selectedAdapter != null;

        public INetworkAdapter SelectedAdapter => selectedAdapter;

        public void SelectAdapter(INetworkAdapter adapter)
        {
            selectedAdapter = adapter;
            networkCoreManager.NetworkCommunicationUtilities.Settings.SelectedPacketDevice = networkCoreManager.NetworkPacketDeviceManager
                .GetPacketDevices().FirstOrDefault(p => adapter != null && p.Name == adapter.UniqueName);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedAdapter"));
        }

        /// <summary>
        /// The selected adapter stays selected while its device is still there.
        /// </summary>
        public void RefreshAdaptersList()
        {
            availableAdapters = networkCoreManager.NetworkPacketDeviceManager.GetPacketDevices().Select(CreateAdapter).ToList();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AvailableAdapters"));
            if (selectedAdapter != null)
            {
                SelectAdapter(availableAdapters.FirstOrDefault(a => a.UniqueName == selectedAdapter.UniqueName));
            }
        }

        private static INetworkAdapter CreateAdapter(INetworkPacketDevice packetDevice)
        {
            var adapter = new NetworkAdapter
            {
                UniqueName = packetDevice.Name,
                ConnectionName = packetDevice.Description,
                DeviceDescription = packetDevice.Description,
                MacAddress = packetDevice.MacAddress,
                IsNetworkAvailable = true,
                Device = packetDevice.Device
            };
            var address = (packetDevice.Device as LivePacketDevice)?.Addresses.FirstOrDefault();
            if (address != null)
            {
                adapter.IpAddress = address.Address.ToString();
                adapter.UserIpAddress = adapter.IpAddress;
                adapter.SubnetMask = address.Netmask.ToString();
                adapter.IpRanges.Add(new ScannerIpRangeConfiguration { IsActive = true, IpAddress = adapter.IpAddress, SubnetMask = adapter.SubnetMask });
            }

            return adapter;
        }
    }
}
