using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Common.Snapshots;
using Dorroro.Core.Gsdml;
using Dorroro.Domain;

namespace Dorroro.Core
{
    /// <summary>
    /// Holds the online topology that the scanner fills and the topologies loaded from files, and
    /// keeps their devices up to date with the GSDML manager.
    /// </summary>
    public class TopologyManager : ITopologyManager, INotifyPropertyChanged
    {
        private readonly IGsdmlManager gsdmlManager;
        private Topology onlineTopology;

        public TopologyManager(IGsdmlManager gsdmlManager)
        {
            this.gsdmlManager = gsdmlManager;
            OfflineSnapshots = new ObservableCollection<OfflineSnapshot>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set by the network scanner manager to the topology of its scanner.
        /// </summary>
        public Topology OnlineTopology
        {
            get
            {
                return onlineTopology;
            }

            set
            {
                onlineTopology = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(OnlineTopology)));
            }
        }

        public ObservableCollection<OfflineSnapshot> OfflineSnapshots { get; private set; }

        public OfflineSnapshot AddFile(LoadTopologyFromFileArgs args)
        {
            Topology topology;
            try
            {
                topology = Topology.Deserialize(args.FilePath);
            }
            catch (Exception exception)
            {
                DorroroLogger.LogException(exception);
                return null;
            }

            if (args.UpdateFromGsdml)
            {
                topology.UpdateDevicesFromGsdml(gsdmlManager);
            }

            var snapshot = new OfflineSnapshot(args.FilePath, false) { Topology = topology };
            OfflineSnapshots.Add(snapshot);
            return snapshot;
        }

        public void RemoveFile(OfflineSnapshot snapshot)
        {
            OfflineSnapshots.Remove(snapshot);
        }

        public void SetModuleCategory(IModule module, string category, string subCategory, string nameId)
        {
            module.SetModuleCategory(category, subCategory, nameId);
        }

        public void UpdateGsdmlOfDevice(IDevice device)
        {
            device.UpdateDeviceFromGsdml(gsdmlManager);
        }

        public void UpdateGsdmlOfModule(IModule module, ushort vendorId, ushort deviceId, string orderId)
        {
            module.UpdateBasicModuleInfoFromGsdml(vendorId, deviceId, gsdmlManager, orderId);
        }

        public void UpdateGsdmlOnlineTopology()
        {
            OnlineTopology?.UpdateDevicesFromGsdml(gsdmlManager);
        }

        /// <summary>
        /// The GSDML texts follow the language: every topology reads them again.
        /// </summary>
        public void UpdateTopologyInfo()
        {
            UpdateGsdmlOnlineTopology();
            foreach (var snapshot in OfflineSnapshots)
            {
                snapshot.Topology?.UpdateDevicesFromGsdml(gsdmlManager);
            }
        }
    }
}
