/*
 * Builds one composite view model for modules whose device's ID equals the ID given at
 * construction. The composite wraps separate head, analog, digital and IO-Link master view models
 * of the same module. The creator joins the chain through IsValid and Handle. The composite is
 * cached and rebuilt only when none exists yet or the module sets ResetViewModels.
 */
using ModulesInterop.CategoryViewModels.Domain;
using ModulesInterop.ModuleTemplates.AnalogModule.ViewModels;
using ModulesInterop.ModuleTemplates.CombinedModule.ViewModels;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using ModulesInterop.ModuleTemplates.HeadModule.ViewModels;
using ModulesInterop.ModuleTemplates.IoLinkMasterModule.ViewModels;

namespace ModulesInterop.CategoryViewModels.Creators
{
    public class CombinedModuleViewModelCreator : ModuleViewModelCreator
    {
        /// <summary>
        /// A single cached composite per creator, so every matching module gets this same object
        /// back until a module asks for a reset.
        /// </summary>
        private IModuleViewModel viewModel;

        private int deviceId;

        public CombinedModuleViewModelCreator(int deviceId, IoCheckerModuleCategory category)
        {
            this.deviceId = deviceId;
        }

        public override bool IsValid(IoCheckerModule module)
        {
            // Selection depends on the device's ID alone, so the module's category plays no part
            // in whether this creator handles it.
            return this.deviceId.Equals(module.Device.DeviceID);
        }

        public override IModuleViewModel Handle(IoCheckerModule module)
        {
            // On a reset all four child view models and the composite are built anew, replacing
            // the cached instance for later calls too.
            if (this.viewModel == null || module.ResetViewModels)
            {
                HeadModuleViewModel hmvm = new HeadModuleViewModel(module, IoCheckerModuleCategory.Head);
                AnalogModuleViewModel amvm = new AnalogModuleViewModel(module, IoCheckerModuleCategory.Analog);
                DigitalModuleViewModel dmvm = new DigitalModuleViewModel(module, IoCheckerModuleCategory.Digital);
                IoLinkMasterViewModel ivm = new IoLinkMasterViewModel(module, IoCheckerModuleCategory.IOLinkMaster);
                // The composite takes the module's own category, while each child is given the
                // fixed category of its kind.
                this.viewModel = new CombinedModuleViewModel(module, module.Category, hmvm, amvm, dmvm, ivm);
            }

            return this.viewModel;
        }
    }
}
