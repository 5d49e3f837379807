/*
 * Holds one station's inputs for an I/O check: its addressing, the fail-safe flag, the send clock,
 * and the capture and configuration paths.
 */
namespace Dorroro.Domain.Interfaces {
  public interface IIoCheckerProcessingData {
    string NameOfStation { get; set; }
    string IpAddress { get; set; }
    string Mask { get; set; }
    bool UseFailSafe { get; set; }
    string MacAddress { get; set; }
    string PcioxEndpointAddress { get; set; }
    int SendClock { get; set; }
    string CapturePath { get; set; }
    string ConfigurationPath { get; set; }
  }
}
