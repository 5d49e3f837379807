/*
 * Wraps a single port object, which can be read or replaced.
 */
namespace Dorroro.Domain.SinetplanDomain {
  public interface IAnpPortWrapper {
    IPort Port { get; set; }
  }
}
