/*
 * Converts a device's configuration into the OMS device configuration. CreateDeviceSettings walks
 * the device's modules and builds one OMS module per module that has submodules. For each
 * submodule it collects the matching parameter records and builds a channel list, then wraps both
 * in an OMS submodule. Input and output byte lengths come from SettingsHelper.GetDataLength. Every
 * helper is static and stateless, so the output depends only on the device passed in and the
 * fail-safe flag.
 */
using System.Collections.Generic;
using System.Linq;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Common.Extensions;
using Velteza.Oms.Domain;
using ModulesInterop;

namespace Dorroro.IoCheckerApplication
{
    /// <summary>
    /// Translator between dorroro device configuration and OMS device configuration
    /// </summary>
    public class IoCheckOmsSettings
    {
        /// <summary>
        /// Returns a config named after the station; a device with no usable modules yields a
        /// config with an empty module list.
        /// </summary>
        public OmsDeviceConfig CreateDeviceSettings(IDevice device, bool useFailSafe)
        {
            var deviceSettings = new OmsDeviceConfig { Name = device.NameOfStation };
            foreach (var module in device.Modules)
            {
                // This reduces to "not fail-safe, or fail-safe allowed": fail-safe modules are
                // dropped unless useFailSafe is true.
                if (!module.IsFailSafe || (module.IsFailSafe && useFailSafe))
                {
                    // A module without submodules gets no OMS module entry at all, so the slot is
                    // simply absent from the output.
                    if (module.Submodules.Any())
                    {
                        var m = CreateModule(module);
                        deviceSettings.Modules.Add(m);
                        foreach (var submodule in module.Submodules)
                        {
                            // Records are looked up per submodule, so two submodules that share an
                            // ident number in the same module each get the same records.
                            var dictionary = CreateParameterRecords(module, submodule);
                            var channels = CreateChannels(submodule);
                            var sm = CreateSubmodule(module, submodule, dictionary, channels);
                            m.Submodules.Add(sm);
                        }
                    }
                }
            }
            return deviceSettings;
        }

        private static OmsModuleConfig CreateModule(IModule module)
        {
            return new OmsModuleConfig
            {
                Name = module.ModuleName,
                OrderNumber = module.OrderNumber,
                ModuleIdentNumber = HexExtensions.ConvertHexToUInt(module.ModuleIdentNumber),
                SlotNumber = (uint) module.ModuleIndex

            };
        }

        private static OmsSubmoduleConfig CreateSubmodule(IModule module, Submodule submodule, Dictionary<uint,byte[]> parameterRecords, List<OmsChannelConfig> channels)
        {
            return new OmsSubmoduleConfig
            {
                Name = module.ModuleName,
                InputLength = (ushort) SettingsHelper.GetDataLength(submodule.IoDataInfo.Input),
                OutputLength = (ushort)SettingsHelper.GetDataLength(submodule.IoDataInfo.Output),
                ParameterRecords = parameterRecords,
                Channels = channels,
                SubslotNumber = (uint) submodule.SubslotNumber,
                SubmoduleIdentNumber = (uint) submodule.SubmoduleIdentNumber
            };
        }

        private static Dictionary<uint, byte[]> CreateParameterRecords(IModule module, Submodule submodule)
        {
            var recordDictionary = new Dictionary<uint, byte[]>();
            foreach (var record in module.ConfigurationRecords.Records)
            {
                // Records are tied to submodules only by ident number, not by subslot.
                if (submodule.SubmoduleIdentNumber == record.SubmoduleIdentNumber)
                {
                    // Dictionary.Add throws ArgumentException if two matching records share the
                    // same index.
                    recordDictionary.Add((uint)record.Index, record.Data);
                }
            }

            return recordDictionary;
        }

        private static List<OmsChannelConfig> CreateChannels(Submodule submodule)
        {
            var channels = new List<OmsChannelConfig>();
            // Inputs are added before outputs, so a channel's position in the list reflects that
            // order.
            foreach (var input in submodule.IoDataInfo.Input)
            {
                CreateChannelConfigs(channels, input, false);
            }
            foreach (var output in submodule.IoDataInfo.Output)
            {
                CreateChannelConfigs(channels, output, true);
            }

            return channels;
        }

        private static void CreateChannelConfigs(List<OmsChannelConfig> channelsConfigs, DataItem dataItem,
            bool isOutput)
        {
            // A data item becomes per-bit channels when it is flagged for bit use or carries bit
            // items; otherwise it becomes a single typed channel.
            if (dataItem.UseAsBits || dataItem.BitDataItems.Any())
            {
                var channelConfigs = CreateAsBitsChannelConfigs(dataItem, isOutput);
                channelsConfigs.AddRange(channelConfigs);
            }
            else
            {
                var channelConfig = CreateChannelConfig(dataItem, isOutput);
                channelsConfigs.Add(channelConfig);
            }
        }

        private static OmsChannelConfig CreateChannelConfig(DataItem dataItem, bool isOutput)
        {
            return new OmsChannelConfig(dataItem.DataType, (uint) dataItem.Length, isOutput);
        }

        private static List<OmsChannelConfig> CreateAsBitsChannelConfigs(DataItem dataItem, bool isOutput)
        {
            var channelConfigs = new List<OmsChannelConfig>();
            // The loop bound comes from InitConvertor.GetDataTypeLength with the item's type and
            // length, and each channel index is cast to a byte.
            var length = InitConvertor.GetDataTypeLength(dataItem.DataType, dataItem.Length, false);
            for (var i = 0; i < length; i++)
            {
                var channelConfig = new OmsChannelConfig((byte)i, isOutput);
                channelConfigs.Add(channelConfig);
            }

            return channelConfigs;
        }
    }
}
