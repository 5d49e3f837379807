/*
 * Picks one of three phase rings from ScannerSettings and caches it. The IP-forwarding ring is
 * used when ScanIpForwarding is set. Otherwise the firmware-update ring is used when
 * ScanSubnetIpRanges is set, and the standard ring in all other cases. Each ring is built once by
 * its own factory and kept in a field. Later Create calls for the same branch return that stored
 * instance without using the passed domainFactory.
 */
using Velteza.Scanner.Domain.Interfaces;
using Dorroro.Scanner.Infrastructure;
using Velteza.Services.Interfaces;

namespace Dorroro.Scanner.ScannerPhases.Factories
{
  public class CompositeScannerPhasesFactory : IScannerPhasesFactory
  {
    private readonly IOptionsManagerV2 optionsManagerV2;
    private readonly ScannerSettings settings;
    private IScannerDomainPhase storedStandardPhases;
    private IScannerDomainPhase storedIpForwardingStandardPhases;
    private IScannerDomainPhase storedFirmwareUpdateStandardPhases;

    public CompositeScannerPhasesFactory(IOptionsManagerV2 optionsManagerV2, ScannerSettings settings)
    {
      this.optionsManagerV2 = optionsManagerV2;
      this.settings = settings;
    }

    public IScannerDomainPhase Create(IScannerDomainPhaseFactory domainFactory)
    {
      // ScanIpForwarding is checked first, so it wins when both flags are set.
      if (settings.ScanIpForwarding)
      {
        var self = storedIpForwardingStandardPhases ?? new IpForwardingScannerPhasesFactory(optionsManagerV2).Create(domainFactory);
        storedIpForwardingStandardPhases = self;
        return self;
      }
      else if (settings.ScanSubnetIpRanges)
      {
        var self = storedFirmwareUpdateStandardPhases ?? new FirmwareUpdateScannerPhasesFactory().Create(domainFactory);
        storedFirmwareUpdateStandardPhases = self;
        return self;
      }
      else
      {
        var self = storedStandardPhases ?? new ScannerPhasesFactory(optionsManagerV2).Create(domainFactory);
        storedStandardPhases = self;
        return self;
      }
    }
  }
}
