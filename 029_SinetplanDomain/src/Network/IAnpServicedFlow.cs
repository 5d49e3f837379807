
namespace Sinetplan.Domain.Network
{
  public interface IAnpServicedFlow
  {
    string Name { get; set; }
    /// <summary>
    /// Refers to the QueueId of an IAnpQueue on the same port.
    /// </summary>
    int MappedToQueue { get; set; }
    ViewMode View { get; set; }

    /// <summary>
    /// Only for internal network node
    /// </summary>
    IAnpFlow Flow { get; set; }
  }
}
