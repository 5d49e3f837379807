/*
 * Builds the firmware-update phase ring, starting from a stopped phase. It chains the IP-range
 * table update, subnet device identification, and unfiltered EPM and ImRecords reads. Then come
 * API data, PD real data, modules and a second ImRecords read, all limited by
 * FirmwareUpdateDeviceFilter, followed by idle.
 */
using Velteza.Scanner.Domain;using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Factories
{
  public class FirmwareUpdateScannerPhasesFactory : IScannerPhasesFactory
  {
    public IScannerDomainPhase Create(IScannerDomainPhaseFactory phasesFactory)
    {
      var stoppedPhase = phasesFactory.CreateStoppedPhase();

      stoppedPhase.RegisterNextPhase(phasesFactory.CreateUpdateIpRangesDscTablePhase(null, null))
        .RegisterNextPhase(phasesFactory.CreateIdentifySubnetIpRangeDevicesPhase(null))
        .RegisterNextPhase(phasesFactory.CreateReadEpmPhase(null))
        .RegisterNextPhase(phasesFactory.CreateReadImRecordsPhase(null))
        .RegisterNextPhase(phasesFactory.CreateReadApiDataPhase(new CommunicationFilter(FirmwareUpdateDeviceFilter)))
        .RegisterNextPhase(phasesFactory.CreateReadPdRealDataPhase(new CommunicationFilter(FirmwareUpdateDeviceFilter)))
        .RegisterNextPhase(phasesFactory.CreateReadModulesPhase(new CommunicationFilter(FirmwareUpdateDeviceFilter)))
        .RegisterNextPhase(phasesFactory.CreateReadImRecordsPhase(new CommunicationFilter(FirmwareUpdateDeviceFilter)))
        .RegisterNextPhase(phasesFactory.CreateIdlePhase())
        .RegisterNextPhase(stoppedPhase);

      return stoppedPhase;
    }

    /// <summary>
    /// Accepts a device only when its DeviceID equals one of the five listed values.
    /// </summary>
    public bool FirmwareUpdateDeviceFilter(IScannerDevice device)
    {
      return device.DeviceID == 0x0313
        || device.DeviceID == 0x0604
        || device.DeviceID == 0x0314
        || device.DeviceID == 0x0312
        || device.DeviceID == 0x0306;
    }
  }
}
