/*
 * Extends the scanner's topology with this domain's device collection and readiness flags. It also
 * declares device lookups through neighbour data, serialization to a file, and removal of a device
 * by MAC.
 */
namespace Dorroro.Domain
{
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    public interface ITopology : IScannerTopology
    {
        #region Properties

        SerializableCollection<IDevice> DeviceCollection { get; set; }

        bool IsTopologyReady { get; set; }

        bool IsPdRealData { get; set; }
        #endregion

        #region Methods

        IDevice GetDevice(IDevice sourceDevice, IPort sourcePort, RemotePoint remotePoint);

        IDevice GetDeviceByRemoteMac(string mac);

        void Serialize(string filename);

        void RemoveDevice(string mac);

        #endregion

        
    }
}
