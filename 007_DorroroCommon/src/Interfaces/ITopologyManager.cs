namespace Dorroro.Common.Interfaces
{
    using System.Collections.ObjectModel;
    using Dorroro.Common.Snapshots;
    using Dorroro.Domain;

    /// <summary>
    /// Holds the online topology and the topologies loaded from files, and keeps their GSDML data
    /// up to date.
    /// </summary>
    public interface ITopologyManager
    {
        /// <summary>
        /// The topology of the running scan; null before the first scan.
        /// </summary>
        Topology OnlineTopology { get; }

        /// <summary>
        /// The loaded snapshot files, and the online topology while a view compares it.
        /// </summary>
        ObservableCollection<OfflineSnapshot> OfflineSnapshots { get; }

        /// <summary>
        /// Loads a topology file and adds it to the snapshots; returns the snapshot, or null when the
        /// file could not be read.
        /// </summary>
        OfflineSnapshot AddFile(LoadTopologyFromFileArgs args);

        /// <summary>
        /// Removes a snapshot from the list.
        /// </summary>
        void RemoveFile(OfflineSnapshot snapshot);

        /// <summary>
        /// Sets the category of a module from its GSDML category, subcategory and name id.
        /// </summary>
        void SetModuleCategory(IModule module, string category, string subCategory, string nameId);

        /// <summary>
        /// Reads the GSDML data of every module of a device again.
        /// </summary>
        void UpdateGsdmlOfDevice(IDevice device);

        /// <summary>
        /// Reads the GSDML data of one module from the device's GSDML file.
        /// </summary>
        void UpdateGsdmlOfModule(IModule module, ushort vendorId, ushort deviceId, string orderId);

        /// <summary>
        /// Reads the GSDML data of every device of the online topology again.
        /// </summary>
        void UpdateGsdmlOnlineTopology();

        /// <summary>
        /// Refreshes the texts of the topologies after a setting changed.
        /// </summary>
        void UpdateTopologyInfo();
    }
}
