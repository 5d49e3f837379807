/*
 * Narrows the allowed values of a module's temperature-unit parameter after a channel-mode
 * parameter changes. SetAllowedTemperatureUnits finds the parameter assignment whose channels
 * contain the changed parameter and the range keyed by the changed parameter's integer value. It
 * then picks the first module parameter whose text id is one of that assignment's temperature
 * units. SetAllowedTemperatureValues filters that parameter's allowed values against the range
 * keys. Nothing changes when the range manager, its assignments, the matching assignment, the
 * range or the unit parameter is missing.
 */
using System.Linq;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.ValueItemRanges;
using Velteza.Gsdml.ValueItemRanges.Domain;
using Velteza.Services.SerializableCollections;
using ModulesInterop.Extensions;
using System;

namespace Dorroro.IoCheckerControls.ViewModels.Parameters
{
    public class ParameterAllowedValuesAssigner
    {
        public ParameterAllowedValuesAssigner(IValueItemRangeManager rangeParser)
        {
            this.RangeParser = new ValueItemRangeManager();
        }

        public IValueItemRangeManager RangeParser { get; set; }

        public void SetAllowedTemperatureUnits(IModule module, ModuleParameter changedParameter)
        {
            if(RangeParser != null && RangeParser.ParameterAssignments != null)
            {
                IParameterAssignment channelModeAssignment = RangeParser.ParameterAssignments.Assignments.Values.FirstOrDefault(p => p.Channels.ContainsParameter(changedParameter));
                ModuleParameter parameterTemperatureUnit = null;
                bool parameterSet = false;
                IValueItemRange range = null;
                if(changedParameter.Ranges != null)
                {
                    // The value must be convertible by Convert.ToInt32, or this throws. A value
                    // that is not a key of Ranges leaves range null, and the method then stops.
                    int value = Convert.ToInt32(changedParameter.Value);
                    changedParameter.Ranges.TryGetValue(value, out range);
                }

                if (channelModeAssignment != null && range != null)
                {
                    // The parameterSet flag keeps the first matching parameter found across all
                    // records. Later matches are still visited but ignored.
                    foreach (ConfigurationRecord configRecord in module.ConfigurationRecords.Records)
                    {
                        foreach (ModuleParameter parameter in configRecord.Parameters)
                        {
                            if (!parameterSet && channelModeAssignment.TemperatureUnits.Contains(parameter.TextId))
                            {
                                parameterTemperatureUnit = parameter;
                                parameterSet = true;
                            }
                        }
                    }

                    if (parameterTemperatureUnit != null)
                    {
                        SetAllowedTemperatureValues(parameterTemperatureUnit, range);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the allowed values whose integer form is a key of the range. With no
        /// match the restriction is switched off and the full list is shown again.
        /// </summary>
        private void SetAllowedTemperatureValues(ModuleParameter temperatureParameter, IValueItemRange range)
        {
            var localValues = new SerializableDictionary<string, string>();

            foreach (var item in temperatureParameter.AllowedValues)
            {
                // Example: allowed values {C: "0", F: "1", K: "2"} checked against range keys {0,
                // 2} keep C and K. Every allowed value must convert to an int.
                var itemKey = Convert.ToInt32(item.Value);
                if (range.RangeValues.Keys.Contains(itemKey))
                {
                    localValues.Add(item.Key, item.Value);
                }
            }
            if(localValues.Count == 0)
            {
                temperatureParameter.HasLimitedAllowedValues = false;
            }
            else
            {
                temperatureParameter.LimitedAllowedValues = localValues;
                temperatureParameter.HasLimitedAllowedValues = true;
                // When the current value is no longer allowed, it moves to the first permitted
                // value.
                if (temperatureParameter.LimitedAllowedValues.Where(p => p.Value == temperatureParameter.Value.ToString()).Any() == false)
                {
                    // localValues is non-empty in this branch, so FirstOrDefault yields a real
                    // entry rather than a default pair.
                    temperatureParameter.Value = temperatureParameter.LimitedAllowedValues.FirstOrDefault().Value;
                }
            }
        }
    }
}
