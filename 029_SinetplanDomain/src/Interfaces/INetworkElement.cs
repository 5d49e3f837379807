namespace Sinetplan.Domain.Interfaces
{
  public interface INetworkElement
  {
    /// <summary>
    /// Every network element has an unique id
    /// </summary>
    int Id { get; set; }
  }
}
