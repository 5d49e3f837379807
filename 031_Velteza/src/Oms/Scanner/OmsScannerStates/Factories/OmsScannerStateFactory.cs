namespace Velteza.Oms.Scanner.OmsScannerStates.Factories
{
    using System.Collections.Generic;
    using System.Linq;

    using Velteza.Oms.Scanner.OmsScannerStates.Domain;
    using Velteza.Oms.Scanner.OmsScannerStates.States;
    using Velteza.Scanner.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Builds the scan of the controllers: one chain per controller (or local controller) with a
    /// local interface that can be reached over IP; only the first such interface is used.
    /// </summary>
    public class OmsScannerStateFactory : IOmsScannerStateFactory
    {
        private readonly IOmsDeviceScannerStateFactory deviceStateFactory;

        public OmsScannerStateFactory(IOmsDeviceScannerStateFactory deviceStateFactory)
        {
            this.deviceStateFactory = deviceStateFactory;
        }

        public OmsScannerState Create(IEnumerable<IScannerDevice> devices, OmsScannerContext context)
        {
            var start = new StartState(context);
            foreach (var device in devices.Where(d => d.InterfaceRole == ScannerInterfaceRole.Controller || d.InterfaceRole == ScannerInterfaceRole.LocalController))
            {
                var controllerInterface = device.ScannerInterfaces.FirstOrDefault(p => p.IsLocal && p.IsCommunicationPossible());
                if (controllerInterface != null)
                {
                    start.RegisterNextState(deviceStateFactory.Create(device, controllerInterface, context));
                }
            }
            return start;
        }
    }
}
