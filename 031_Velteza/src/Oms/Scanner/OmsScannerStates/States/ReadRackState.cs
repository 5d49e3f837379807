namespace Velteza.Oms.Scanner.OmsScannerStates.States
{
    using System;
    using System.Linq;

    using Velteza.Common.Extensions;
    using Velteza.Oms.Domain;
    using Velteza.Oms.Logging;
    using Velteza.Oms.Managers;
    using Velteza.Oms.Scanner.OmsScannerStates.Domain;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Opens a read-only OMS session with one controller and puts the modules of its rack in place
    /// of the controller's modules. Slot 1, a module without submodules and a module whose first
    /// submodule has an order number are taken; a failed session leaves the modules as they were.
    /// </summary>
    public class ReadRackState : OmsScannerState
    {
        private readonly IScannerDevice controller;
        private readonly IScannerInterface controllerInterface;

        public ReadRackState(IScannerDevice controller, IScannerInterface controllerInterface, OmsScannerContext context)
            : base(context)
        {
            this.controller = controller;
            this.controllerInterface = controllerInterface;
        }

        protected override void Run()
        {
            var session = new OmsSessionManager();
            // Only the modules are requested. The session is addressed by the controller
            // interface's IP address, with the context's adapter description and
            // PgPcInterfaceAlias.
            var result = session.OnlyModulesInitialize(new OmsConfiguration(Context.AdapterDescription, controllerInterface.IpAddress, Context.PgPcInterfaceAlias));
            if (result.IsFailure)
            {
                OmsLogger.Debug("Rack of " + controllerInterface.NameOfStation + " not read: " + result.ErrorMessage);
                return;
            }
            // The device is matched by station name, ignoring case, against any of its network
            // parameters. If nothing matches, the controller's modules stay as they were.
            var omsDevice = session.Devices.FirstOrDefault(d => d.NetworkParameters.Any(p => string.Equals(p.NameOfStation, controllerInterface.NameOfStation, StringComparison.InvariantCultureIgnoreCase)));
            if (omsDevice != null)
            {
                // Clearing first makes the rack replace the controller's modules instead of
                // merging with them.
                controller.ClearModules();
                // Slot 1 is always taken. Other modules are taken only when they have no
                // submodules or their first submodule carries an order number.
                foreach (var omsModule in omsDevice.Modules.Where(m => m.SlotNumber == 1 || !m.Submodules.Any() || !string.IsNullOrEmpty(m.Submodules[0].ImData?.OrderNumber)))
                {
                    // The modules were cleared, so a filled slot here means an earlier module of
                    // this pass. The first module per slot wins.
                    if (controller.ScannerModules.Any(p => p.SlotNumber == omsModule.SlotNumber))
                    {
                        continue;
                    }
                    var module = Context.DomainFactory.CreateModule();
                    module.Name = omsModule.Name;
                    module.SlotNumber = (ushort)omsModule.SlotNumber;
                    module.HasWhiteBaseUnit = omsModule.HasWhiteBaseUnit;
                    controller.AddModule(module);
                    foreach (var omsSubmodule in omsModule.Submodules)
                    {
                        var submodule = Context.DomainFactory.CreateSubmodule();
                        submodule.Name = omsSubmodule.Name;
                        submodule.SubslotNumber = (ushort)omsSubmodule.SubslotNumber;
                        module.AddSubmodule(submodule);
                        if (omsSubmodule.ImData != null)
                        {
                            // Each submodule with I&M data overwrites the module's, so the last
                            // such submodule decides.
                            module.ImData = CreateImData(omsSubmodule.ImData);
                        }
                    }
                }
            }
            // This runs after the rack was copied and also when no device matched.
            session.DisposeSession();
        }

        private IScannerImData CreateImData(OmsImData omsImData)
        {
            var imData = Context.DomainFactory.CreateImData();
            // ManufacturerID is kept as hex text. The record processor writes it with the X4
            // format.
            imData.ManufacturerID = omsImData.VendorId.ConvertToHex4(true);
            imData.OrderID = omsImData.OrderNumber;
            imData.SerialNumber = omsImData.SerialNumber;
            imData.HardwareRevision = omsImData.HardwareRevision;
            imData.SoftwareRevision = omsImData.SoftwareRevision;
            imData.RevisionCounter = omsImData.RevisionCounter.ToString();
            imData.ProfileID = omsImData.ProfileId.ToString();
            imData.ProfileDetails = omsImData.ProfileSpecificType.ToString();
            imData.IMVersion = omsImData.ImVersion;
            imData.IMSupported = omsImData.ImSupported;
            return imData;
        }
    }
}
