/*
 * A queue identified by number, with its priorities held as text.
 */
namespace Sinetplan.Domain.Network
{
  public interface IAnpQueue
  {
    int QueueId { get; set; }
    string Priorities { get; set; }
  }
}
