/*
 * Prism module for the HCS4300 and HCS4200 device IDs that registers a module view creator and a
 * diagnostics channel conversion callback for each. The constructor builds the view creator chain
 * once, and Initialize passes its GetView to InitializeModule for both devices. The conversion
 * callback turns a channel number into a position inside one heating module. It does this by
 * subtracting the channels that PreviousModulesChannels counts for heating modules with a lower
 * index on the same device, then shifting down by one and wrapping at that module's width.
 */
namespace Hcs4X00Modules
{
    using HCS4X00Modules.ViewCreators.Factories;
    using Microsoft.Practices.Prism.Modularity;
    using ModulesInterop;
    using ModulesInterop.Extensions;
    using ModulesInterop.ModuleTemplates;
    using System.Linq;

    using Dorroro.Domain;
    using IModule = Dorroro.Domain.IModule;
    using Velteza.Scanner.Domain.Utils;
    using Dorroro.Gsdml.Extensions;
    using Dorroro.Utilities;

    [Module(ModuleName = "Hcs4X00Modules")]
    public class Hcs4X00ModulesLoader : ModuleBase
    {
        /// <summary>
        /// Head of the creator chain, built once per loader and shared by both device
        /// registrations.
        /// </summary>
        private ModulesInterop.ViewCreators.Domain.IModuleViewCreator viewCreator;

        public Hcs4X00ModulesLoader(IModuleVisuals moduleVisuals, IIoTestModuleSettings ioTestModuleSettings)
            : base(moduleVisuals, ioTestModuleSettings)
        {
            this.viewCreator = new ModuleCreatorsFactory().Create();
        }

        /// <summary>
        /// Registers the view creators and the diagnostics channel conversion for both HCS stations.
        /// </summary>
        public override void Initialize()
        {
            foreach (var deviceId in new[] { DeviceId.HCS4300, DeviceId.HCS4200 })
            {
                this.InitializeModule((int)deviceId, this.viewCreator.GetView);
                // The same device ID goes in as int for the view registration and as ushort here.
                this.IoTestModuleSettings.RegisterDiagnosticsChannelNumberActions((ushort)deviceId, this.ConvertDiagnosticsChannelNumber);
            }
        }


        /// <summary>
        /// The four checks are separate ifs, not else-ifs. If an ident number appears in several
        /// lists, each matching conversion runs in turn on the already converted value. A module in
        /// no list, or any other device ID, gets originalValue back unchanged.
        /// </summary>
        private int ConvertDiagnosticsChannelNumber(IDevice device, IModule module, int originalValue)
        {
            var convertedValue = originalValue;
            var previousModulesChannels = this.PreviousModulesChannels(device, module);

            if (device.DeviceID == (uint)DeviceId.HCS4300 && ExtraTreatment.HcsHeatingModule16Channel.Any(p => p == module.ModuleIdentNumber.ParseHexToIntNumber()))
            {
                // Shifts down by one and wraps at 16. Example: one earlier 16-channel module and
                // originalValue 17 gives (17 - 16 + 15) % 16 = 0, and 32 gives 15. A value below
                // previousModulesChannels - 15 gives a negative result, because C# % keeps the
                // sign of the dividend.
                convertedValue = (convertedValue - previousModulesChannels + 15) % 16;
            }

            if (device.DeviceID == (uint)DeviceId.HCS4300 && ExtraTreatment.HcsHeatingModule12Channel.Any(p => p == module.ModuleIdentNumber.ParseHexToIntNumber()))
            {
                convertedValue = (convertedValue - previousModulesChannels + 11) % 12;
            }

            if (device.DeviceID == (uint)DeviceId.HCS4300 && ExtraTreatment.HcsHeatingModule4Channel.Any(p => p == module.ModuleIdentNumber.ParseHexToIntNumber()))
            {
                // Modules in the 4-channel list wrap at 8 here, matching the 8 that
                // PreviousModulesChannels counts for them.
                convertedValue = (convertedValue - previousModulesChannels + 7) % 8;
            }

            if (device.DeviceID == (uint)DeviceId.HCS4200 && ExtraTreatment.HcsHeatingModule9Channel.Any(p => p == module.ModuleIdentNumber.ParseHexToIntNumber()))
            {
                // On the HCS4200, 9-channel modules follow the same pattern. With one earlier such
                // module, originalValue 10 gives (10 - 9 + 8) % 9 = 0.
                convertedValue = (convertedValue - previousModulesChannels + 8) % 9;
            }

            return convertedValue;
        }

        /// <summary>
        /// Sums the channel counts of heating modules on the device. The order of device.Modules
        /// does not matter, and modules in no list add nothing.
        /// </summary>
        private int PreviousModulesChannels(IDevice device, IModule module)
        {
            int previousModulesChannels = 0;
            foreach (var currentModule in device.Modules)
            {
                // The strict comparison excludes the module itself and any module that shares its
                // ModuleIndex.
                if (currentModule.ModuleIndex < module.ModuleIndex)
                {
                    if (device.DeviceID == (uint)DeviceId.HCS4300 && ExtraTreatment.HcsHeatingModule16Channel.Any(p => p == currentModule.ModuleIdentNumber.ParseHexToIntNumber()))
                    {
                        previousModulesChannels += 16;
                    }

                    if (device.DeviceID == (uint)DeviceId.HCS4300 && ExtraTreatment.HcsHeatingModule12Channel.Any(p => p == currentModule.ModuleIdentNumber.ParseHexToIntNumber()))
                    {
                        previousModulesChannels += 12;
                    }

                    if (device.DeviceID == (uint)DeviceId.HCS4300 && ExtraTreatment.HcsHeatingModule4Channel.Any(p => p == currentModule.ModuleIdentNumber.ParseHexToIntNumber()))
                    {
                        // Entries in the 4-channel list count as 8 here, consistent with the
                        // modulo 8 in ConvertDiagnosticsChannelNumber.
                        previousModulesChannels += 8;
                    }

                    if (device.DeviceID == (uint)DeviceId.HCS4200 && ExtraTreatment.HcsHeatingModule9Channel.Any(p => p == currentModule.ModuleIdentNumber.ParseHexToIntNumber()))
                    {
                        previousModulesChannels += 9;
                    }
                }
            }

            return previousModulesChannels;
        }
    }
}
