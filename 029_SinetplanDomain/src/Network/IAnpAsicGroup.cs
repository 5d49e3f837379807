using Dorroro.Utilities.SerializableCollections;
using Sinetplan.Domain.Interfaces;

namespace Sinetplan.Domain.Network
{
  /// <summary>
  /// A group class for asics.
  /// </summary>
  public interface IAnpAsicGroup : INetworkElement
  {
    /// <summary>
    /// The interface Id
    /// </summary>
    int InterfaceId { get; set; }

    /// <summary>
    /// A list of assigned asics.
    /// </summary>
    SerializableCollection<IAnpAsic> AsicList { get; set; }
  }
}
