using Dorroro.Utilities.SerializableCollections;
using System.Linq;

namespace Sinetplan.Domain.Interfaces
{
  /// <summary>
  /// Note: As we expect only two controllers per non-rt-interface we stick to a serializable collection.
  /// </summary>
  public interface IAnpAssignedControllers
  {
    /// <summary>
    /// A serializable collecton of IAnpAssignedController object
    /// </summary>
    SerializableCollection<IAnpAssignedController> Controllers { get; set; }

    /// <summary>
    /// Adds an IAnpAssignedController object to the controller list
    /// </summary>
    /// <param name="controller">Assigned Controller</param>
    void AddController(IAnpAssignedController controller);

    /// <summary>
    /// Removes an IAnpAssignedController object from the controller list
    /// </summary>
    void RemoveController(IAnpAssignedController controller);

    /// <summary>
    /// Removes all assigned controllers.
    /// </summary>
    void Clear();
  }
}
